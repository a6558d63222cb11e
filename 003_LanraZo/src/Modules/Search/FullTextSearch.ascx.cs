/*
 * Runs a site full-text search and binds the results to two repeaters. OnInit redirects staff
 * quick-searches to the staff directory and sets up a cached section list. That list gets fixed
 * "All" and "Current Page and Below" options plus rows from a stored procedure. On a first
 * request, OnLoad takes the phrase from a posted QuickSearch field or from query-string values,
 * normalizes whitespace, and calls PerformSearch. A best-matches pass fills one repeater and a
 * broader pass fills the other when the first is empty or when the more-matches button was posted.
 * PerformSearch turns the phrase into a full-text condition using exact phrase, NEAR, inflectional
 * and prefix terms. The protected Format methods build display strings for result fields.
 */
namespace LanraZo.Modules.Search {
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Text.RegularExpressions;
    using LanraZo.Code.Controls;

    public class FullTextSearch : LanraZoBaseUserControl {

		/// <summary>
		/// Each word is wrapped in \b, so "an" never matches inside "another"; PerformSearch
		/// applies this case-insensitively.
		/// </summary>
		const string NOISE_WORDS = @"\babout\b|\bafter\b|\ball\b|\balso\b|\ban\b|\band\b|\banother\b|\bany\b|\bare\b|\bas\b|\bat\b|\bbe\b|\bbecause\b|\bbeen\b|\bbefore\b|\bbeing\b" +
			@"|\bbetween\b|\bboth\b|\bbut\b|\bby\b|\bcame\b|\bcan\b|\bcome\b|\bcould\b|\bdid\b|\bdo\b|\bdoes\b|\beach\b|\belse\b|\bfor\b|\bfrom\b|\bget\b|\bgot\b|\bhas\b|\bhad\b" +
			@"|\bhe\b|\bhave\b|\bher\b|\bhere\b|\bhim\b|\bhimself\b|\bhis\b|\bhow\b|\bif\b|\bin\b|\binto\b|\bis\b|\bit\b|\bits\b|\bjust\b|\blike\b|\bmake\b|\bmany\b|\bme\b|\bmight\b" +
			@"|\bmore\b|\bmost\b|\bmuch\b|\bmust\b|\bmy\b|\bnever\b|\bnot\b|\bnow\b|\bof\b|\bon\b|\bonly\b|\bor\b|\bother\b|\bour\b|\bout\b|\bover\b|\bre\b|\bsaid\b|\bsame\b|\bsee\b" +
			@"|\bshould\b|\bsince\b|\bso\b|\bsome\b|\bstill\b|\bsuch\b|\btake\b|\bthan\b|\bthat\b|\bthe\b|\btheir\b|\bthem\b|\bthen\b|\bthere\b|\bthese\b|\bthey\b|\bthis\b|\bthose\b" +
			@"|\bthrough\b|\bto\b|\btoo\b|\bunder\b|\bup\b|\buse\b|\bvery\b|\bwant\b|\bwas\b|\bway\b|\bwe\b|\bwell\b|\bwere\b|\bwhat\b|\bwhen\b|\bwhere\b|\bwhich\b|\bwhile\b|\bwho\b" +
			@"|\bwill\b|\bwith\b|\bwould\b|\byou\b|\byour\b";
        /// <summary>
        /// Distinguishes this option from numeric section ids and from "" for All.
        /// </summary>
        private const string CURRENT_BRANCH_VALUE = "current";

        protected PlaceHolder NoMatchesPlaceHolder;
        protected TextBox SearchTextBox;
        protected Button SearchButton;
        protected CachedDropDownList SectionDropDownList;
        protected DropDownList SearchableItemTypesDropDownList;
        protected TextBox StartDateTextBox;
        protected TextBox EndDateTextBox;
        protected Repeater BestMatchesRepeater;
        protected Button SearchForMoreMatchesButton;
        protected Repeater MoreMatchesRepeater;
	protected CheckBox SearchContentCheckBox;
	protected CheckBox SearchNewsCheckBox;
	protected CheckBox SearchEventsCheckBox;
	protected CheckBox SearchCurrentBranchCheckBox;

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);

            // Handle redirects for Navigation Panel Staff Search
            if (Request["SearchStaff"] != null) 
                Response.Redirect(LanraZoPage.GetUrl("StaffDirectory", "SearchStaff", false) + "&search=" + Server.UrlEncode(Request["QuickSearch"]));

            // The cache key includes the site id, so each site caches its own section list for
            // five minutes.
            SectionDropDownList.CacheTime = TimeSpan.FromMinutes(5);
            SectionDropDownList.CacheKey = "Site" + LanraZoItem.SiteID + "SectionsToShowInSearch";
            SectionDropDownList.DataTextField = "Name";
            SectionDropDownList.DataValueField = "SectionID";
            SectionDropDownList.IncludeBlankOption = false;
            // The two fixed options take indexes 0 and 1, and IncludeBlankOption is off so no
            // extra blank entry is requested.
            SectionDropDownList.Items.Insert(0, new ListItem("All", ""));
            SectionDropDownList.Items.Insert(1, new ListItem("Current Page and Below", CURRENT_BRANCH_VALUE));
            SqlCommand command = DatabaseConnection.CreateCommand();
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = "dbo.GetSectionsToShowInSearch";
            command.Parameters.Add("@SiteID", SqlDbType.Int).Value = LanraZoItem.SiteID;
            SectionDropDownList.Initialize(command);
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // On postback the controls keep their posted values, so nothing is loaded from the
            // request.
            if (IsPostBack) {
            }
            else if (Request.Form["QuickSearch"] != null)
                SearchTextBox.Text = Utility.GetString(Request.Form["QuickSearch"]);
            else if (Request.QueryString["search"] != null || Request.QueryString["searchSection"] != null) {
                    SearchTextBox.Text = Utility.GetString(Request.QueryString["search"]);
                    // The section, content, news and events filters are taken from the query
                    // string only when the matching key is present.
                    SectionDropDownList.SelectedValue = Utility.GetValue(SectionDropDownList, Request.QueryString["searchSection"]);
                    if (Request.QueryString["searchContent"] != null)
                        SearchContentCheckBox.Checked = Utility.GetBoolean(Request.QueryString["searchContent"]);
                    if (Request.QueryString["searchNews"] != null)
                        SearchNewsCheckBox.Checked = Utility.GetBoolean(Request.QueryString["searchNews"]);
                    if (Request.QueryString["searchEvents"] != null)
                        SearchEventsCheckBox.Checked = Utility.GetBoolean(Request.QueryString["searchEvents"]);
                }

            // Remove extra white space...
            string searchPhrase = Regex.Replace(SearchTextBox.Text, @"\s+", " ").Trim();
            // For "  red   car " the phrase is "red car"; an empty phrase runs no search and
            // leaves every result area as declared.
            if(searchPhrase != "") {
                // True unless the postback came from the more-matches button.
                if (GetBestMatches()) {
                    // The more-matches button is shown only when the best-matches pass found
                    // something.
                    PerformSearch(searchPhrase, true, BestMatchesRepeater);
                    // If there are no best matches then do a search for more matches...
                    if (BestMatchesRepeater.Items.Count == 0)
                        PerformSearch(searchPhrase, false, MoreMatchesRepeater);
                    else
                        SearchForMoreMatchesButton.Visible = true;
                } else
                    PerformSearch(searchPhrase, false, MoreMatchesRepeater);

                BestMatchesRepeater.Visible = !(BestMatchesRepeater.Items.Count == 0);
                MoreMatchesRepeater.Visible = !(MoreMatchesRepeater.Items.Count == 0);
                // The no-matches message appears only when both repeaters ended with zero items.
                NoMatchesPlaceHolder.Visible = (BestMatchesRepeater.Items.Count == 0) && (MoreMatchesRepeater.Items.Count == 0);
            }
        }

        private void PerformSearch(string searchPhrase, bool getBestMatches, Repeater repeater) {
			string searchContains = searchPhrase;

			// We don't want to search for noise words...
			// Replace remaining white space with " "...
			// Replace noise words with ""...
			// Remove extra white space...
			searchContains = Regex.Replace(searchContains, @"\W", " ");
			searchContains = Regex.Replace(searchContains, @"\b\w\b", "");
			searchContains = Regex.Replace(searchContains, NOISE_WORDS, "", RegexOptions.IgnoreCase);
			searchContains = Regex.Replace(searchContains, @"\s+", " ").Trim();
			
            SqlDataReader dr = null;
            try {
                SqlCommand cmd = LanraZoPage.DatabaseConnection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "dbo.SearchItems";
				
				// Build our full text seach phrase...
				string fullTextSearchPhrase = "";
				// An empty searchContains splits to one empty string, which is why the single-word
				// branch also requires searchContains to be non-empty.
				string[] searchWords = Regex.Split(searchContains, " ");

				// The first alternative is always the whole original phrase with double quotes
				// removed, not the stripped word list.
				fullTextSearchPhrase += "\"" + searchPhrase.Replace("\"", "") + "\"";
				
				// For the single word "cars", the best pass adds OR FORMSOF(INFLECTIONAL,"cars")
				// and the broader pass adds OR "cars*" as a prefix term.
				if (searchContains != "" && searchWords.Length == 1)
					if (getBestMatches)
						fullTextSearchPhrase += " OR FORMSOF(INFLECTIONAL,\"" + searchWords[0] + "\")";
					else
						fullTextSearchPhrase += " OR \"" + searchWords[0] + "*\"";
				else if (searchWords.Length > 1) {
					// For "red car", words are chained as ("red" NEAR "car"). The best pass then
					// adds (FORMSOF(INFLECTIONAL,"red") AND FORMSOF(INFLECTIONAL,"car")), and the
					// broader pass adds ("red*" NEAR "car*").
					fullTextSearchPhrase += " OR (";
					for(int i =0; i < searchWords.Length; i++) {
						fullTextSearchPhrase += "\"" + searchWords[i] + "\"";
						if(i != searchWords.Length - 1) fullTextSearchPhrase += " NEAR ";
					}
					fullTextSearchPhrase += ")";
					if(getBestMatches) {
						fullTextSearchPhrase += " OR (";
						for(int i =0; i < searchWords.Length; i++) {
							fullTextSearchPhrase += "FORMSOF(INFLECTIONAL,\"" + searchWords[i] + "\")";
							if(i != searchWords.Length - 1) fullTextSearchPhrase += " AND ";
						}
						fullTextSearchPhrase += ")";
					} else {
						fullTextSearchPhrase += " OR (";
						for(int i =0; i < searchWords.Length; i++) {
							fullTextSearchPhrase += "\"" + searchWords[i] + "*\"";
							if(i != searchWords.Length - 1) fullTextSearchPhrase += " NEAR ";
						}
						fullTextSearchPhrase += ")";
					}
				}

                cmd.Parameters.Add("@SiteID", SqlDbType.Int).Value = LanraZoPage.SiteID;
                cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = LanraZoItem.ItemID;
                cmd.Parameters.Add("@SearchInput", SqlDbType.NVarChar, 4000).Value = fullTextSearchPhrase;
                cmd.Parameters.Add("@GetBestMatches", SqlDbType.Bit).Value = getBestMatches;
                cmd.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = LanraZoUser.CanViewInactiveItems;
                cmd.Parameters.Add("@SearchContent", SqlDbType.Bit).Value = SearchContentCheckBox.Checked;
                cmd.Parameters.Add("@SearchNews", SqlDbType.Bit).Value = SearchNewsCheckBox.Checked;
                cmd.Parameters.Add("@SearchEvents", SqlDbType.Bit).Value = SearchEventsCheckBox.Checked;
                // A blank or current-branch choice sends a null section; the current-branch case
                // instead sets the flag below and passes the current item's lineage.
                cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = ((SectionDropDownList.SelectedItem.Value != "") && (SectionDropDownList.SelectedItem.Value != CURRENT_BRANCH_VALUE)) ? Convert.ToInt32(SectionDropDownList.SelectedItem.Value) : Convert.DBNull;
                cmd.Parameters.Add("@SearchCurrentBranch", SqlDbType.Bit).Value = SectionDropDownList.SelectedItem.Value == CURRENT_BRANCH_VALUE;
                cmd.Parameters.Add("@Lineage", SqlDbType.NVarChar, 255).Value = LanraZoItem.Lineage;
                // A date is sent only when Utility.IsSqlDate accepts the trimmed text; otherwise
                // the parameter is null.
                cmd.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = Utility.IsSqlDate(StartDateTextBox.Text.Trim()) ? Convert.ToDateTime(StartDateTextBox.Text.Trim()) : Convert.DBNull;
                cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = Utility.IsSqlDate(EndDateTextBox.Text.Trim()) ? Convert.ToDateTime(EndDateTextBox.Text.Trim()) : Convert.DBNull;
                // The shared page connection is opened only if closed and is not closed by this
                // method.
                if (LanraZoPage.DatabaseConnection.State == System.Data.ConnectionState.Closed)
                    LanraZoPage.DatabaseConnection.Open();
                dr = cmd.ExecuteReader();
                // With no rows the repeater is not bound and keeps zero items, which OnLoad reads
                // to pick the fallback pass and set visibility.
                if (dr.HasRows) {
                    repeater.DataSource = dr;
                    repeater.DataBind();
                }
            }
            finally {
                // The reader is closed even if binding throws; the connection stays open.
                if (dr != null) dr.Close();
            }
        }

        bool GetBestMatches() {
            // A posted form carries the name of the button that was clicked, so this key appears
            // only when the more-matches button submitted the form.
            return Request.Form[SearchForMoreMatchesButton.UniqueID] == null;
        }

        protected string FormatDateAndType(string sectionName, DateTime postDate, int itemTypeID)
        {
            // Type -1 renders "(Sports, Event 1/2/2020)" style text and 0 renders the News form;
            // any other type shows only the section name.
            if (itemTypeID == -1)
              return "(" + sectionName + ", Event " + postDate.ToShortDateString() + ")";
            if (itemTypeID == 0)
              return "(" + sectionName + ", News " + postDate.ToShortDateString() + ")";

            return "(" + sectionName + ")";
        }

       	protected string FormatSummary(string summary){
			// An empty summary yields nothing; any other value, null included since it does not
			// equal "", is prefixed with " - ".
			if (summary == "") return "";
			return " - " + summary;
		}
    }
}
