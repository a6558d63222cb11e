/*
 * Builds full-text search strings from a control's inputs, runs the dbo.SearchLibrary stored
 * procedure and binds the resulting rows to a repeater supplied by a derived control.
 * SearchLibrary gathers two inputs. The first joins the selected values of every drop-down list in
 * the control tree and the text of every text box except the keywords box. The second is the
 * keywords box on its own. Both go through FormatStringForFullTextSearch, which drops punctuation,
 * single letters and noise words and joins the remaining words with AND. Derived controls supply
 * the repeater, the optional no-results placeholder, the keywords box and the item type ID.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.Content
{
    /// <summary>
    ///   This is a search control for the Library Search.
    /// </summary>
    public abstract class BaseLibrarySearchControl : LanraZoBaseUserControl
    {
        #region Constants

        /// <summary>
        /// Each word sits between \b word boundaries, so only whole words are removed and longer
        /// words that contain one, such as "theory", are kept. The pattern is applied
        /// case-insensitively, so "The" is removed as well as "the".
        /// </summary>
        private const string NOISE_WORDS = @"\babout\b|\bafter\b|\ball\b|\balso\b|\ban\b|\band\b|\banother\b|\bany\b|\bare\b|\bas\b|\bat\b|\bbe\b|\bbecause\b|\bbeen\b|\bbefore\b|\bbeing\b|\bbetween\b|\bboth\b|\bbut\b|\bby\b|\bcame\b|\bcan\b|\bcome\b|\bcould\b|\bdid\b|\bdo\b|\bdoes\b|\beach\b|\belse\b|\bfor\b|\bfrom\b|\bget\b|\bgot\b|\bhas\b|\bhad\b|\bhe\b|\bhave\b|\bher\b|\bhere\b|\bhim\b|\bhimself\b|\bhis\b|\bhow\b|\bif\b|\bin\b|\binto\b|\bis\b|\bit\b|\bits\b|\bjust\b|\blike\b|\bmake\b|\bmany\b|\bme\b|\bmight\b|\bmore\b|\bmost\b|\bmuch\b|\bmust\b|\bmy\b|\bnever\b|\bnot\b|\bnow\b|\bof\b|\bon\b|\bonly\b|\bor\b|\bother\b|\bour\b|\bout\b|\bover\b|\bre\b|\bsaid\b|\bsame\b|\bsee\b|\bshould\b|\bsince\b|\bso\b|\bsome\b|\bstill\b|\bsuch\b|\btake\b|\bthan\b|\bthat\b|\bthe\b|\btheir\b|\bthem\b|\bthen\b|\bthere\b|\bthese\b|\bthey\b|\bthis\b|\bthose\b|\bthrough\b|\bto\b|\btoo\b|\bunder\b|\bup\b|\buse\b|\bvery\b|\bwant\b|\bwas\b|\bway\b|\bwe\b|\bwell\b|\bwere\b|\bwhat\b|\bwhen\b|\bwhere\b|\bwhich\b|\bwhile\b|\bwho\b|\bwill\b|\bwith\b|\bwould\b|\byou\b|\byour\b";

        #endregion

        #region Abstract Properties

        /// <summary>
        /// Receives the search rows and is hidden when the search binds no items.
        /// </summary>
        protected abstract Repeater SearchRepeater
        {
            get;
        }

        /// <summary>
        /// May be null; SearchLibrary checks for that before toggling its visibility.
        /// </summary>
        protected abstract PlaceHolder NoResultsPlaceHolder
        {
            get;
        }

        /// <summary>
        /// May be null, in which case the content keywords are empty. When set, this box is skipped
        /// while the library input is gathered, so its text is never sent in both parameters.
        /// </summary>
        protected abstract TextBox KeywordsTextBox
        {
            get;
        }

        protected abstract int LibraryItemTypeID
        {
            get;
        }

        #endregion

        /// <summary>
        /// Returns at once when both formatted inputs are empty, and then neither the repeater nor
        /// the placeholder changes visibility. Otherwise it runs the search and shows either the
        /// repeater or the no-results placeholder, depending on how many items were bound.
        /// </summary>
        protected void SearchLibrary()
        {
            string librarySearchInput = GetLibrarySearchInput();
            // Keywords are trimmed and formatted the same way as the library input, so an entry
            // made only of noise words counts as empty.
            string keywords = (KeywordsTextBox != null ? FormatStringForFullTextSearch(KeywordsTextBox.Text.Trim()) : String.Empty);
            if (librarySearchInput == String.Empty && keywords == String.Empty)
            {
                return;
            }

            SqlDataReader reader = null;
            try
            {
                SqlCommand command = DatabaseConnection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "dbo.SearchLibrary";

                // Clears any parameters on the command before the seven parameters for
                // dbo.SearchLibrary are added.
                command.Parameters.Clear();
                command.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;
                command.Parameters.Add("@ItemID", SqlDbType.Int).Value = this.LanraZoItem.ItemID;
                command.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = this.LanraZoUser.CanViewInactiveItems;
                command.Parameters.Add("@Lineage", SqlDbType.VarChar, 255).Value =  this.LanraZoItem.Lineage;
                command.Parameters.Add("@LibraryKeywords", SqlDbType.VarChar, 200).Value = librarySearchInput;
                command.Parameters.Add("@ContentKeywords", SqlDbType.VarChar, 100).Value = keywords;
                command.Parameters.Add("@ItemTypeID", SqlDbType.Int).Value = LibraryItemTypeID;

                // The shared connection is opened only if it is closed, and it is not closed here,
                // so later controls can reuse it.
                if (DatabaseConnection.State == ConnectionState.Closed)
                {
                    DatabaseConnection.Open();
                }
                
                reader = command.ExecuteReader();

                // DataBind reads the reader to its end, so the reader can be closed in the finally
                // block afterwards; it is closed even if binding throws.
                SearchRepeater.DataSource = reader;
                SearchRepeater.DataBind();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            // Items.Count is the number of rows bound above, so exactly one of the repeater and
            // the placeholder ends up visible.
            SearchRepeater.Visible = (SearchRepeater.Items.Count != 0);
            if (NoResultsPlaceHolder != null)
            {
                NoResultsPlaceHolder.Visible = (SearchRepeater.Items.Count == 0);
            }
        }

        /// <summary>
        /// Walks the control tree depth-first, takes every drop-down list before any text box, and
        /// joins the non-empty values with single spaces. For example, a drop-down list set to
        /// "history" and a text box holding "local maps" give "history local maps" before
        /// formatting.
        /// </summary>
        private string GetLibrarySearchInput()
        {
            StringBuilder sb = new StringBuilder();

            foreach (DropDownList dropDownList in GetAllOfACertainType(typeof(DropDownList)))
            {
                // Lists whose selected value is empty add nothing, so an unselected choice does
                // not narrow the search.
                if (dropDownList.SelectedItem.Value != string.Empty)
                {
                    if (sb.Length == 0)
                    {
                        sb.Append(dropDownList.SelectedItem.Value);
                    }
                    else
                    {
                        sb.Append(" ");
                        sb.Append(dropDownList.SelectedItem.Value);
                    }
                }
            }

            foreach (TextBox textBox in GetAllOfACertainType(typeof(TextBox)))
            {
                // The keywords box is compared by reference and skipped because its text is sent
                // separately as @ContentKeywords.
                if (textBox != KeywordsTextBox && textBox.Text.Trim() != string.Empty)
                {
                    if (sb.Length == 0)
                    {
                        sb.Append(textBox.Text.Trim());
                    }
                    else
                    {
                        sb.Append(" ");
                        sb.Append(textBox.Text.Trim());
                    }
                }
            }

            return FormatStringForFullTextSearch(sb.ToString());
        }

        /// <summary>
        ///   Get a full array list of all the children controls that fit the Type.
        /// </summary>
        public IList GetAllOfACertainType(Type type)
        {
            // The search starts at this control itself and includes it if it matches the type.
            IList list = new ArrayList();
            GetAllOfACertainTypeRecursively(this, type, list);
            return list;
        }

        /// <summary>
        ///   Loop through the controls collection until all controls are found.
        /// </summary>
        private void GetAllOfACertainTypeRecursively(Control container, Type theType, IList list)
        {
            // IsInstanceOfType also matches subclasses, so asking for TextBox returns derived text
            // box controls too. Parents are added before their children.
            if (theType.IsInstanceOfType(container))
            {
                list.Add(container);
            }

            foreach (Control subContainer in container.Controls)
            {
                GetAllOfACertainTypeRecursively(subContainer, theType, list);
            }
        }

        /// <summary>
        /// Each step runs only while the string is still non-empty. For example, "The C# Guide, 2nd
        /// ed" turns into "The C  Guide  2nd ed", then "The   Guide  2nd ed" once the lone "C" is
        /// dropped, then "   Guide  2nd ed" once "The" is removed. After collapsing and trimming it
        /// is "Guide 2nd ed", and the loop joins it as "Guide AND 2nd AND ed".
        /// </summary>
        private string FormatStringForFullTextSearch(string searchInput)
        {
            if (searchInput != string.Empty)
            {
                // remove any sequence of two or more spaces occurring back to back
                searchInput = Regex.Replace(searchInput, @"\s{2,}", " ", RegexOptions.Compiled).Trim();
            }

            // Punctuation and symbols become spaces, so "C#" splits into "C" and a gap; the spaces
            // this creates are collapsed in the last step.
            if (searchInput != string.Empty)
            {
                // replace all non words with spaces
                searchInput = Regex.Replace(searchInput, @"\W", " ", RegexOptions.Compiled);
            }

            // Any one-character word is removed, including single digits. Runs such as "a b" can
            // leave a lone space, which the final Trim removes.
            if (searchInput != string.Empty)
            {
                // remove all single characters e.g. C O N T E N T
                searchInput = Regex.Replace(searchInput, @"\b\w\b", string.Empty, RegexOptions.Compiled);
            }

            if (searchInput != string.Empty)
            {
                // remove all noise words from search
                searchInput = Regex.Replace(searchInput, NOISE_WORDS, string.Empty, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            }

            // Trim is applied even when no run of two spaces matches, so a string left with only a
            // single space still becomes empty.
            if (searchInput != string.Empty)
            {
                // remove any sequence of two or more spaces occurring back to back
                searchInput = Regex.Replace(searchInput, @"\s{2,}", " ").Trim();
            }

            // build search string
            string fullTextSearch = string.Empty;
            // An empty string splits into one empty part, so empty input returns an empty string
            // with no " AND " added.
            string[] parts = Regex.Split(searchInput, " ", RegexOptions.Compiled);
            for (int index = 0; index < parts.Length; index++)
            {
                fullTextSearch += parts[index];
                if (index != parts.Length - 1)
                {
                    fullTextSearch += " AND ";
                }
            }
            return fullTextSearch;
        }

        /// <summary>
        /// Prefixes the HTML en dash entity so a non-empty summary can follow a title directly. An
        /// empty summary adds nothing.
        /// </summary>
        protected string FormatSummary(string summary)
        {
            if (summary != string.Empty)
            {
                return " &ndash; " + summary;
            }
            return string.Empty;
        }
    }
}
