/*
 * Tests the site search (module 5): full-text search with best and more matches, the quick search
 * in the address, the grant library search, and the button that sends a name to the staff
 * directory. Results are compared within one named list at a time, so a title found in the wrong
 * list does not pass.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace LanraZo.Tests
{
	[Collection("Site")]
	public class SearchTests
	{
		/// <summary>
		/// Returns the first &lt;ul&gt; with exactly that class, up to its first &lt;/ul&gt;,
		/// across lines; with no such list it returns an empty string, so Contains checks fail and
		/// DoesNotContain checks pass.
		/// </summary>
		private static string Matches(string html, string list)
		{
			return Regex.Match(html, "<ul class=\"" + list + "\">.*?</ul>", RegexOptions.Singleline).Value;
		}

		[Fact]
		public void FullTextSearchFindsBestMatchesThenMoreMatchesInTheSectionsThatShowInSearch()
		{
			Browser browser = new Browser();
			browser.Get("page.aspx?module=5&type=0&item=1");
			// A best match lists its title followed by the sections it appears in.
			string best = browser.Post("SearchButton", "SearchTextBox", "budget");
			Assert.Contains("Budget Approved</a> (Home, News", Matches(best, "bestMatches"));
			Assert.DoesNotContain("Internal Budget Memo", best);

			string more = browser.Post("SearchForMoreMatchesButton", "SearchTextBox", "budget");
			Assert.Contains("Staff Handbook", Matches(browser.Post("SearchButton", "SearchTextBox", "working hours"), "moreMatches"));
			Assert.Contains("Budget Approved", Matches(more, "moreMatches"));

			// Posting the news box with an empty value is expected to leave news out of both
			// lists.
			string pagesOnly = browser.Post("SearchButton", "SearchTextBox", "budget", "SearchNewsCheckBox", "");
			Assert.DoesNotContain("Budget Approved", Matches(pagesOnly, "bestMatches") + Matches(pagesOnly, "moreMatches"));
			Assert.Contains("Nothing matches your search.", browser.Post("SearchButton", "SearchTextBox", "quasar"));
		}

		[Fact]
		public void SearchMatchesTitlesThenContentWordByWord()
		{
			Browser browser = new Browser();
			Assert.Contains("Budget Approved", Matches(browser.Get("page.aspx?module=5&type=1&item=1&QuickSearch=budget"), "bestMatches"));
			Assert.Contains("Staff Handbook", Matches(browser.Get("page.aspx?module=5&type=1&item=1&QuickSearch=working+hours"), "moreMatches"));
			string work = browser.Get("page.aspx?module=5&type=1&item=1&QuickSearch=work");
			// Matching is by whole words, so "work" does not find a page that only says "working".
			Assert.DoesNotContain("Staff Handbook", Matches(work, "bestMatches") + Matches(work, "moreMatches"));
		}

		[Fact]
		public void GrantLibrarySearchListsTheMatchingLibraryItems()
		{
			Browser browser = new Browser();
			browser.Get("page.aspx?module=5&type=2&item=18");
			string health = Matches(browser.Post("SearchButton", "FieldDropDownList", "Health"), "grants");
			Assert.Contains("Rural Health Grant", health);
			Assert.DoesNotContain("School Reading Grant", health);
			// Field and keywords must both match, so a health grant about reading finds nothing.
			Assert.Contains("No grant matches.", browser.Post("SearchButton", "FieldDropDownList", "Health", "GrantKeywordsTextBox", "reading"));
		}

		[Fact]
		public void TheStaffSearchButtonGoesToTheStaffDirectory()
		{
			Browser browser = new Browser();
			browser.Get("page.aspx?module=5&type=0&item=1");
			browser.Post("SearchStaff", "QuickSearch", "Eddie");

			// The staff search redirects to the directory entry of the matching user.
			Assert.Equal("?module=4&type=1&item=1&userid=2", browser.Location.Query);
		}
	}
}
