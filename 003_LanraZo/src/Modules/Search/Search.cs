/*
 * Searches a site's items by keyword and binds the hits to two repeaters. OnInit either forwards a
 * staff search to the staff directory or sets up the section filter list. OnLoad cleans the typed
 * phrase with FormatSearchPhrase and calls PerformSearch once or twice. By default each word is
 * matched against item titles into the best-matches list, and the search falls back to item
 * content when no title matches. Posting with the more-matches button skips straight to the
 * content search. FormatDateAndType and FormatSummary are protected formatting helpers for a
 * result row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;

using LanraZoBaseUserControl=LanraZo.LanraZoBaseUserControl;
using CachedDropDownList=LanraZo.Code.Controls.CachedDropDownList;

namespace LanraZo.Modules.Search {
	public class Search : LanraZoBaseUserControl {
		protected PlaceHolder					NoMatchesPlaceHolder;
		protected TextBox							SearchTextBox;
		protected Button							SearchButton;
		protected CachedDropDownList	SectionDropDownList;
		protected DropDownList				SearchableItemTypesDropDownList;
		protected TextBox							StartDateTextBox;
		protected TextBox							EndDateTextBox;
		protected Repeater						BestMatchesRepeater;
		protected Button							SearchForMoreMatchesButton;
		protected Repeater						MoreMatchesRepeater;
		protected CheckBox						SearchContentCheckBox;
		protected CheckBox						SearchNewsCheckBox;
		protected CheckBox						SearchEventsCheckBox;
		protected CheckBox						SearchCurrentBranchCheckBox;

		/// <summary>
		/// Each alternative is wrapped in \b, so a listed word is removed only when it stands
		/// alone, not when it is part of a longer word. The pattern is applied case-insensitively
		/// in FormatSearchPhrase.
		/// </summary>
		private const string	NOISE_WORDS =	@"\babout\b|\bafter\b|\ball\b|\balso\b|\ban\b|\band\b|\banother\b|\bany\b|\bare\b|\bas\b|\bat\b|" +
																		@"\bbe\b|\bbecause\b|\bbeen\b|\bbefore\b|\bbeing\b|\bbetween\b|\bboth\b|\bbut\b|\bby\b|\bcame\b|" +
																		@"\bcan\b|\bcome\b|\bcould\b|\bdid\b|\bdo\b|\bdoes\b|\beach\b|\belse\b|\bfor\b|\bfrom\b|\bget\b|" +
																		@"\bgot\b|\bhas\b|\bhad\b|\bhe\b|\bhave\b|\bher\b|\bhere\b|\bhim\b|\bhimself\b|\bhis\b|\bhow\b|" +
																		@"\bif\b|\bin\b|\binto\b|\bis\b|\bit\b|\bits\b|\bjust\b|\blike\b|\bmake\b|\bmany\b|\bme\b|\bmight\b|" +
																		@"\bmore\b|\bmost\b|\bmuch\b|\bmust\b|\bmy\b|\bnever\b|\bnot\b|\bnow\b|\bof\b|\bon\b|\bonly\b|" +
																		@"\bor\b|\bother\b|\bour\b|\bout\b|\bover\b|\bre\b|\bsaid\b|\bsame\b|\bsee\b|\bshould\b|\bsince\b|" +
																		@"\bso\b|\bsome\b|\bstill\b|\bsuch\b|\btake\b|\bthan\b|\bthat\b|\bthe\b|\btheir\b|\bthem\b|" +
																		@"\bthen\b|\bthere\b|\bthese\b|\bthey\b|\bthis\b|\bthose\b|\bthrough\b|\bto\b|\btoo\b|\bunder\b|" +
																		@"\bup\b|\buse\b|\bvery\b|\bwant\b|\bwas\b|\bway\b|\bwe\b|\bwell\b|\bwere\b|\bwhat\b|\bwhen\b|" +
																		@"\bwhere\b|\bwhich\b|\bwhile\b|\bwho\b|\bwill\b|\bwith\b|\bwould\b|\byou\b|\byour\b";

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			// A request that carries SearchStaff never reaches the item search, because
			// Response.Redirect ends the response. The QuickSearch text is URL-encoded before it
			// is appended as the search value.
			if (Request["SearchStaff"] != null ) {
				// the staff member search is being submitted. redirect to staff dir page,
				// including staff query in request
				Response.Redirect(LanraZoPage.GetUrl("StaffDirectory", "SearchStaff", false) + "&search=" + Server.UrlEncode(Request["QuickSearch"]));
			}

			SectionDropDownList.CacheTime = TimeSpan.FromMinutes(5);
			// The key includes the site ID, so each site gets its own cached section list, and it
			// is refreshed at most every five minutes.
			SectionDropDownList.CacheKey = "Site" + LanraZoItem.SiteID + "SectionsToShowInSearch";
			SectionDropDownList.DataTextField = "Name";
			SectionDropDownList.DataValueField = "SectionID";
			SectionDropDownList.IncludeBlankOption = false;

			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandText = "dbo.GetSectionsToShowInSearch";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@SiteID", SqlDbType.Int).Value = LanraZoItem.SiteID;
			// The "All" entry has an empty value, which PerformSearch reads as no section filter.
			SectionDropDownList.Items.Insert(0, new ListItem("All", ""));
			SectionDropDownList.Initialize(command);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			
			// A QuickSearch value in the request takes precedence over the page's own text box.
			string searchInput = Request["QuickSearch"] == null ?
				SearchTextBox.Text :
				Request["QuickSearch"];

			string searchPhrase = FormatSearchPhrase(searchInput);
			// FormatSearchPhrase can strip an input down to nothing, for example one made only of
			// noise words. In that case no query runs and the result placeholders are left as they
			// are.
			if (searchPhrase != string.Empty) {
				if (GetBestMatches()) {
					PerformSearch(searchPhrase, true, BestMatchesRepeater);
					// No title hits on a best-match search falls through to a content search in
					// the same request, so the user still sees matches without pressing the
					// more-matches button.
					if (BestMatchesRepeater.Items.Count == 0)
						PerformSearch(searchPhrase, false, MoreMatchesRepeater);
					else
						SearchForMoreMatchesButton.Visible = true;
				}
				else
					PerformSearch(searchPhrase, false, MoreMatchesRepeater);

				BestMatchesRepeater.Visible = !(BestMatchesRepeater.Items.Count == 0);
				MoreMatchesRepeater.Visible = !(MoreMatchesRepeater.Items.Count == 0);
				NoMatchesPlaceHolder.Visible = (BestMatchesRepeater.Items.Count == 0 && MoreMatchesRepeater.Items.Count == 0);
			}

			// The raw input, not the cleaned phrase, is written back, so the user sees what they
			// typed.
			SearchTextBox.Text = searchInput;
		}

		private void PerformSearch(string searchInput, bool getBestMatches, Repeater repeater) {
			if (searchInput.Length == 0)
				return;
			SqlDataReader reader = null;

			try {
				SqlCommand command = DatabaseConnection.CreateCommand();

				// The title is padded with a space on both sides, so a word at the very start or
				// end of a title still has a bounding character for the LIKE pattern below.
				string columnToSearch = getBestMatches ? "' ' + dbo.Item.Title + ' '" : "dbo.Item.Content";

				// this check uses two wildcards around the word and requires the word
				// to be bounded by a space or certain punctuation characters
				string searchStatementSubstitue = string.Empty;
				string wildCardSearchBegin = @"%[ '"">(;:-]";
				string wildCardSearchEnd = @"[ .,;:'""<)&-]%";
				int wordIndex = 0;
				// The phrase from FormatSearchPhrase is trimmed and single-spaced, so splitting on
				// ' ' yields no empty words. For "rock roll" this adds @SearchWord0 and
				// @SearchWord1, both ANDed, so every word must appear.
				foreach (string word in searchInput.Split(' ')) {
					string wordParameterName = "@SearchWord" + wordIndex++;
					searchStatementSubstitue += " AND " + columnToSearch + " LIKE " + wordParameterName;
					// The words are passed as parameters, never spliced into the SQL text. Each
					// value is wrapped as %[set]word[set]%, so the word must sit between a
					// delimiter character on each side.
					command.Parameters.Add(wordParameterName, SqlDbType.NVarChar).Value = wildCardSearchBegin + word + wildCardSearchEnd;
				}

				string itemTypeIDPerhaps;
				// All three boxes checked and none checked give the same filter: ItemTypeID > -2,
				// which admits the event (-1), news (0) and content (>0) values used below.
				if((SearchContentCheckBox.Checked && SearchNewsCheckBox.Checked && SearchEventsCheckBox.Checked) ||
					(!SearchContentCheckBox.Checked && !SearchNewsCheckBox.Checked && !SearchEventsCheckBox.Checked)) {
					itemTypeIDPerhaps = " AND dbo.Item.ItemTypeID > -2";
				}
				else {
					// The filter ORs the chosen types. For example, news and content checked gives
					// " AND (dbo.Item.ItemTypeID = 0 OR dbo.Item.ItemTypeID > 0)". The OR is added
					// only when an earlier branch already wrote a condition.
					itemTypeIDPerhaps = " AND (";
					if (SearchEventsCheckBox.Checked) itemTypeIDPerhaps += "dbo.Item.ItemTypeID = -1";
					if (SearchNewsCheckBox.Checked) {
						if (SearchEventsCheckBox.Checked) itemTypeIDPerhaps += " OR ";
						itemTypeIDPerhaps += "dbo.Item.ItemTypeID = 0";
					}
					if (SearchContentCheckBox.Checked) {
						if (SearchEventsCheckBox.Checked || SearchNewsCheckBox.Checked) itemTypeIDPerhaps += " OR ";
						itemTypeIDPerhaps += "dbo.Item.ItemTypeID > 0";
					}
					itemTypeIDPerhaps += ")";
				}

				string sectionClause = SectionDropDownList.SelectedItem.Value == string.Empty ? string.Empty : " AND dbo.ItemSite.SectionID = @SectionID ";

				command.Parameters.Add("@SiteID", SqlDbType.Int).Value = LanraZoPage.SiteID;
				command.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = LanraZoUser.CanViewInactiveItems;
				// @SectionID is always added, as DBNull when "All" is chosen, even though the SQL
				// then does not refer to it.
				command.Parameters.Add("@SectionID", SqlDbType.Int).Value = SectionDropDownList.SelectedItem.Value == string.Empty ? Convert.DBNull : Convert.ToInt32(SectionDropDownList.SelectedItem.Value);

				command.CommandType = CommandType.Text;
				command.CommandText =
					"SELECT\tdbo.Item.ItemID, dbo.Item.Title, dbo.Item.Summary, dbo.Item.ItemTypeID, dbo.ItemSite.PostDate, dbo.ItemSite.Inactive, dbo.ItemSite.Restricted, dbo.Section.Name AS SectionName " +
					"FROM \tdbo.ItemSite INNER JOIN dbo.Item ON (dbo.ItemSite.ItemID = dbo.Item.ItemID) " +
					"						 INNER JOIN dbo.Section ON (dbo.ItemSite.SectionID = dbo.Section.SectionID) " +
					"WHERE\tdbo.ItemSite.SiteID = @SiteID " +
					" AND\tdbo.Section.SiteID = @SiteID " +
					" AND\tdbo.Section.ShowInSearch = 1 " +
					" AND\t@ViewInactiveItems >= dbo.ItemSite.Inactive " + 
					itemTypeIDPerhaps + " " +
					sectionClause + " " +
					searchStatementSubstitue + " " +
					"ORDER BY dbo.ItemSite.Depth ASC, dbo.Item.Title ASC, dbo.ItemSite.PostDate DESC";

				// The connection is opened only when closed, and this method does not close it.
				// Only the reader is closed.
				if (DatabaseConnection.State == System.Data.ConnectionState.Closed)
					DatabaseConnection.Open();
				reader = command.ExecuteReader(CommandBehavior.SingleResult);
				repeater.DataSource = reader;
				// DataBind reads the reader to the end before the finally block closes it.
				repeater.DataBind();
			}
			finally {
				if (reader != null)
					reader.Close();
			}
		}

		private bool GetBestMatches() {
			// True unless the more-matches button is the control that posted the form, since only
			// the clicked button's name appears in Request.Form.
			return Request.Form[SearchForMoreMatchesButton.UniqueID] == null;
		}

		/// <summary>
		/// Steps, traced on "Rock &amp; Roll's a hit": collapse and trim whitespace; replace
		/// non-word characters with spaces ("Rock   Roll s a hit"); drop one-letter words ("s",
		/// "a"); drop noise words; collapse and trim again, giving "Rock Roll hit".
		/// </summary>
		private string FormatSearchPhrase(string searchPhrase) {
			if (searchPhrase != string.Empty)	// Replace multiple spaces with one space
				searchPhrase = Regex.Replace(searchPhrase, @"\s{2,}", " ", RegexOptions.Compiled).Trim();
			if (searchPhrase != string.Empty)	// Replace non-word characters with spaces
				searchPhrase = Regex.Replace(searchPhrase, @"\W", " ", RegexOptions.Compiled);
			if (searchPhrase != string.Empty)	// Replace one-letter words
				searchPhrase = Regex.Replace(searchPhrase, @"\b\w\b", string.Empty, RegexOptions.Compiled);
			if (searchPhrase != string.Empty)	// Replace noise words
				searchPhrase = Regex.Replace(searchPhrase, NOISE_WORDS, string.Empty, RegexOptions.Compiled | RegexOptions.IgnoreCase);
			if (searchPhrase != string.Empty)	// Replace multiple spaces with one space
				searchPhrase = Regex.Replace(searchPhrase, @"\s{2,}", " ").Trim();

			return searchPhrase;
		}

		/// <summary>
		/// Type -1 is labelled as an event and 0 as news, both with the date. Any other type shows
		/// only the section name.
		/// </summary>
		protected string FormatDateAndType(string sectionName, DateTime startDate, int type) {
			if (type == -1)
				return "(" + sectionName + ", Event " + startDate.ToShortDateString() + ")";
			else if (type == 0)
				return "(" + sectionName + ", News " + startDate.ToShortDateString() + ")";
			else
				return "(" + sectionName + ")";
		}

		/// <summary>
		/// The separator is an HTML en-dash entity, so the result is meant for HTML output. An
		/// empty summary adds nothing.
		/// </summary>
		protected string FormatSummary(string summary) {
			if (summary != string.Empty)
				return " &ndash; " + summary;
			else
				return string.Empty;
		}
	}
}
