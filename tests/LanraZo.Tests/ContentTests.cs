/*
 * Drives the running site over HTTP with Browser and checks fragments of the rendered pages:
 * breadcrumbs, menus, news and event bars, features and links, external content, utility links and
 * file downloads. Most tests read seeded items by ID. Some first add rows with Database.Execute in
 * MySQL syntax, placing each new item under a parent by copying and extending that parent's
 * Lineage and Depth. Both test classes share the Site collection, so xUnit runs them one after
 * another against the same database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace LanraZo.Tests
{
	[Collection("Site")]
	public class ContentTests
	{
		private static string Part(string html, string cssClass)
		{
			// Lazy match from the opening div with exactly that class to the first closing div,
			// across lines. A nested div ends the fragment early: <div
			// class="a">x<div>y</div></div> gives <div class="a">x<div>y</div>.
			Match match = Regex.Match(html, "<div class=\"" + cssClass + "\">.*?</div>", RegexOptions.Singleline);
			Assert.True(match.Success, cssClass + " is not on the page");
			return match.Value;
		}

		[Fact]
		public void BreadcrumbShowsTheAncestors()
		{
			string breadcrumb = Part(new Browser().Get("page.aspx?item=13"), "breadcrumb");

			// The .* gaps allow any markup between crumbs; the last crumb is plain text, not a
			// link.
			Assert.Matches("Welcome to the Intranet</a> &gt; .*About Us</a> &gt; .*Staff Handbook</a> &gt; Leave Policy", breadcrumb);
		}

		[Fact]
		public void BreadcrumbMenuShowsChildrenSectionColumnsAndNewsAsOneEntry()
		{
			string home = new Browser().Get("page.aspx?item=1");
			// Children appear as h3 links and grandchildren as list items, and an expired item is
			// left off the page.
			Assert.Contains("<h3><a href=\"page.aspx?item=2\">About Us</a></h3>", home);
			Assert.Contains("<li><a href=\"page.aspx?item=12\">Our History</a></li>", home);
			Assert.DoesNotContain("Expired Notice", home);

			// On a news item's page, the menu holds a single News entry.
			Assert.Contains("<ul class=\"menu\"><li><a href=\"page.aspx?item=20\">News</a></li></ul>", new Browser().Get("page.aspx?item=20"));
		}

		[Fact]
		public void MenuWithAnItemSettingShowsThatItemsChildrenEverywhere()
		{
			// Only the bottom-left menu, up to its first closing ul, is checked; it lists the set
			// item's children even on an unrelated page.
			string bottom = Regex.Match(new Browser().Get("page.aspx?item=6"), "<div id=\"BottomLeftDiv\">.*?</ul>", RegexOptions.Singleline).Value;

			Assert.Contains("Staff Handbook", bottom);
			Assert.Contains("Our History", bottom);
		}

		[Fact]
		public void NewsSideBarPagesThroughTheNewsAndHidesInactiveNews()
		{
			Browser browser = new Browser();
			string first = Part(browser.Get("page.aspx?item=6"), "newsSideBar");
			Assert.Contains("New Director Named", first);
			Assert.Contains("Office Moves", first);
			Assert.DoesNotContain("Training Schedule", first);
			Assert.DoesNotContain("Draft Announcement", first);

			// The older-news link is read from HTML, so &amp; in the href is turned back into &
			// before the link is requested.
			string older = Regex.Match(first, "href=\"([^\"]*getpreviousnews=true)\"").Groups[1].Value;
			string second = Part(browser.Get(older.Replace("&amp;", "&")), "newsSideBar");
			Assert.Contains("Training Schedule", second);
			Assert.DoesNotContain("New Director Named", second);
			Assert.Contains("getpreviousnews=false", second);

			// A logged-in editor can also page to the draft item that anonymous visitors don't
			// see.
			Browser editor = new Browser().LogIn("editor", "editor");
			string editorsFirst = Part(editor.Get("page.aspx?item=6"), "newsSideBar");
			older = Regex.Match(editorsFirst, "href=\"([^\"]*getpreviousnews=true)\"").Groups[1].Value;
			Assert.Contains("Draft Announcement", Part(editor.Get(older.Replace("&amp;", "&")), "newsSideBar"));

			// Eight news items posted at 51 seconds past the minute: paging older shows each once
			int parent = Database.NewItem("Timed News", 1);
			// Item n is posted n hours ago at second 51, so Timed News 1 is the newest and the
			// expected order is 1 to 8; each item sits one level below the parent.
			Database.Execute(string.Concat(Enumerable.Range(1, 8).Select(n => "INSERT INTO Item (ItemTypeID, Title, Summary, Content) VALUES (0, 'Timed News " + n + "', '', '');" +
				"INSERT INTO ItemSite (ItemID, SiteID, ParentID, SectionID, Lineage, Depth, PostDate) SELECT LAST_INSERT_ID(), 1, ItemID, SectionID, CONCAT(Lineage, ItemID, ','), Depth + 1, " +
				"DATE_FORMAT(NOW() - INTERVAL " + n + " HOUR, '%Y-%m-%d %H:%i:51') FROM ItemSite WHERE ItemID = " + parent + ";")));
			List<string> seen = new List<string>();
			string path = "page.aspx?item=" + parent, newsItem = null;
			// Follows the older link until it disappears, for at most eight pages, collecting
			// titles. The assertion then requires each title exactly once and in order, so a page
			// that repeats or skips an item fails the test.
			for (int pages = 0; path != null && pages < 8; pages++)
			{
				string bar = Part(browser.Get(path), "newsSideBar");
				// The first page's link to Timed News 1 gives that item's ID; ?? keeps the first
				// value, even an empty one from a failed match.
				newsItem = newsItem ?? Regex.Match(bar, "item=(\\d+)\">Timed News 1<").Groups[1].Value;
				seen.AddRange(Regex.Matches(bar, "Timed News \\d").Cast<Match>().Select(m => m.Value));
				Match next = Regex.Match(bar, "href=\"([^\"]*getpreviousnews=true)\"");
				path = next.Success ? next.Groups[1].Value.Replace("&amp;", "&") : null;
			}
			Assert.Equal(Enumerable.Range(1, 8).Select(n => "Timed News " + n), seen);

			// A news item's own page shows the news of its parent
			Assert.Contains("Timed News 2", Part(browser.Get("page.aspx?item=" + newsItem), "newsSideBar"));

			// The side bar of another item, asked for on a page, is not kept as that page's own
			int alphaPage = Database.NewItem("Alpha Page", 1), betaPage = Database.NewItem("Beta Page", 1);
			Database.Execute("INSERT INTO Item (ItemTypeID, Title, Summary, Content) VALUES (0, 'Beta News', '', '');" +
				"INSERT INTO ItemSite (ItemID, SiteID, ParentID, SectionID, Lineage, Depth) SELECT LAST_INSERT_ID(), 1, ItemID, SectionID, CONCAT(Lineage, ItemID, ','), Depth + 1 FROM ItemSite WHERE ItemID = " + betaPage);
			// The newssidebar parameter shows another item's news for that request only; the plain
			// request that follows must not show it.
			Assert.Contains("Beta News", Part(browser.Get("page.aspx?item=" + alphaPage + "&newssidebar=" + betaPage), "newsSideBar"));
			Assert.DoesNotContain("Beta News", browser.Get("page.aspx?item=" + alphaPage));
		}

		[Fact]
		public void NewsArchiveListsTheActiveNewsOfTheItem()
		{
			string archive = Part(new Browser().Get("page.aspx?item=6"), "newsArchive");

			Assert.Contains("Picnic Photos", archive);
			Assert.DoesNotContain("Draft Announcement", archive);
			Assert.DoesNotContain("Press Release", archive);
		}

		[Fact]
		public void CurrentNewsAndEventsShowThisWeekByDay()
		{
			string home = new Browser().Get("page.aspx?item=1");
			string news = Part(home, "currentNews");
			string events = Part(home, "currentEvents");

			// The expected heading is today's date in the dddd, MMMM d format.
			Assert.Contains("<h3>" + DateTime.Today.ToString("dddd, MMMM d") + "</h3>", news);
			Assert.Contains("New Director Named", news);
			Assert.Contains("Press Release: Grants", news);
			Assert.DoesNotContain("Training Schedule", news);
			Assert.Contains("Board Meeting", events);
			Assert.Contains("Room 101", events);
			Assert.DoesNotContain("Annual Conference", events);

			// An event's text is shown as text
			Database.Execute("INSERT INTO Item (ItemTypeID, Title, Summary, Content, EventStartDate, EventEndDate, EventLocation, EventContactName, EventContactEmail) VALUES " +
				"(-1, 'Marked Event', '<i>Bring</i> food', '', CURDATE() + INTERVAL 13 HOUR, CURDATE() + INTERVAL 14 HOUR, '<b>Hall</b>', '<b>Bo</b>', 'bo@lanrazo.test\" onclick=\"x');" +
				"INSERT INTO ItemSite (ItemID, SiteID, ParentID, SectionID, Lineage, Depth) VALUES (LAST_INSERT_ID(), 1, 7, 7, ',1,7,', 2)");
			// The event inserted above under item 7, running today from 13:00 to 14:00, is checked
			// as an editor. Markup in its fields comes out entity-encoded, and the quote in the
			// email is encoded inside the mailto attribute.
			string marked = Part(new Browser().LogIn("editor", "editor").Get("page.aspx?item=1"), "currentEvents");
			Assert.Contains("&lt;b&gt;Hall&lt;/b&gt;<br />", marked);
			Assert.Contains("&lt;i&gt;Bring&lt;/i&gt; food<br /> &lt;b&gt;Bo&lt;/b&gt; ", marked);
			Assert.Contains("href=\"mailto:bo@lanrazo.test&quot; onclick=&quot;x\"", marked);
		}

		[Fact]
		public void EventsSideBarShowsTheMonthsCalendarAndEvents()
		{
			DateTime nextMonth = DateTime.Today.AddMonths(1);
			string thisMonth = Part(new Browser().Get("page.aspx?item=7"), "eventsSideBar");
			Assert.Contains("Board Meeting", thisMonth);
			// The calendar links its days as MM/dd/yyyy, yet the next request uses M/d/yyyy, so
			// the page must accept both forms.
			Assert.Contains("date=" + DateTime.Today.ToString("MM/dd/yyyy") + "\">" + DateTime.Today.Day + "</a>", thisMonth);

			string later = Part(new Browser().Get("page.aspx?item=7&date=" + nextMonth.ToString("M/d/yyyy")), "eventsSideBar");
			Assert.Contains(nextMonth.ToString("MMMM yyyy"), later);
			Assert.DoesNotContain("Board Meeting", later);

			// The calendar of another item, asked for on a page, is not kept as that page's own
			int page = Database.NewItem("Calendar Asker", 1);
			// As with the news bar, calendar=7 borrows item 7's calendar for one request only.
			Assert.Contains("Board Meeting", Part(new Browser().Get("page.aspx?item=" + page + "&calendar=7"), "eventsSideBar"));
			Assert.DoesNotContain("Board Meeting", new Browser().Get("page.aspx?item=" + page));
		}

		[Fact]
		public void QuickLinksFeaturesFeaturettesAndLinksShowTheirItems()
		{
			string home = new Browser().Get("page.aspx?item=1");
			Assert.Contains("<a href=\"page.aspx?item=3\">Staff Handbook Link</a>", Part(home, "quickLinks"));
			Assert.Contains("New Building Opens", Part(home, "features"));
			Assert.DoesNotContain("Last Month", home);

			string aboutUs = new Browser().Get("page.aspx?item=2");
			Assert.Contains("Accessible Forms", Part(aboutUs, "featurettes"));

			// Two section pages of one section show its featurettes, whichever a visitor opens first
			int section = Database.NewItem("Featured Section", 1), page = Database.NewItem("Featured Section Page", section);
			// Both new items get ItemTypeID 2 and the new section as their SectionID, and a row
			// titled Section Featurette goes under the section; each page is then opened by a
			// fresh browser.
			Database.Execute("UPDATE Item SET ItemTypeID = 2 WHERE ItemID IN (" + section + ", " + page + "); UPDATE ItemSite SET SectionID = " + section + " WHERE ItemID IN (" + section + ", " + page + ");" +
				"INSERT INTO Item (ItemTypeID, Title, Summary, Content) VALUES (-3, 'Section Featurette', '', '');" +
				"INSERT INTO ItemSite (ItemID, SiteID, ParentID, SectionID, Lineage, Depth) VALUES (LAST_INSERT_ID(), 1, " + section + ", " + section + ", ',1," + section + ",', 2);");
			Assert.Contains("Section Featurette", Part(new Browser().Get("page.aspx?item=" + page), "featurettes"));
			Assert.Contains("Section Featurette", Part(new Browser().Get("page.aspx?item=" + section), "featurettes"));
			// No Singleline option here, so the links list must sit on one line of the HTML.
			string links = Regex.Match(aboutUs, "<ul class=\"links\">.*?</ul>").Value;
			Assert.Contains("Our History</a> &ndash; Since 1917.", links);
			Assert.DoesNotContain("Expired Notice", links);
		}

		[Fact]
		public void TableOfContentsNestsTheBranch()
		{
			string contents = Part(new Browser().Get("page.aspx?item=2"), "tableOfContents");

			Assert.Contains("Staff Handbook</a> &ndash; Rules for staff.<ul><li><a href=\"?item=13\">Leave Policy</a>", contents);
		}

		[Fact]
		public void ExternalContentIsEmbeddedOrRedirects()
		{
			Browser browser = new Browser();
			Assert.Contains("Benefits are explained on the portal.", browser.Get("page.aspx?item=9"));

			browser.Get("page.aspx?item=10");
			// Anonymous visitors to item 10 end up at item 3, while an administrator sees the
			// notice instead of being sent on.
			Assert.Equal("item=3", browser.Location.Query.TrimStart('?'));
			Assert.Contains("Visitors are sent on to", new Browser().LogIn("admin", "admin").Get("page.aspx?item=10"));
		}

		[Fact]
		public void AQuickLinkItemRedirectsToItsParent()
		{
			Browser browser = new Browser();
			browser.Get("page.aspx?item=60");

			Assert.Equal("?item=1", browser.Location.Query);
		}

		[Fact]
		public void UtilityLinksKeepTheQueryStringAndFollowTheLogin()
		{
			string links = new Browser().Get("page.aspx?item=3&section=a");
			// The print link keeps section=a from the current query and adds module, type, today's
			// date and media.
			Assert.Contains("page.aspx?item=3&amp;module=0&amp;type=1&amp;date=" + DateTime.Today.ToString("MM/dd/yyyy") + "&amp;section=a&amp;media=print", links);
			Assert.Contains(">Log in</a>", links);

			string loggedIn = new Browser().LogIn("editor", "editor").Get("page.aspx?item=3");
			Assert.Contains("Eddie Editor", loggedIn);
			Assert.DoesNotContain(">Log in</a>", loggedIn);
		}

		[Fact]
		public void APageSavedAsAFileIsAStandaloneDownload()
		{
			Browser browser = new Browser();
			string file = browser.Get("page.aspx?item=3&media=file");

			// A file download is an attachment named after the item's title, with inline styles
			// and without the news side bar.
			Assert.Equal("attachment; filename=Staff Handbook.html", string.Join(",", browser.Response.Content.Headers.GetValues("Content-Disposition")));
			Assert.Contains("<style type=\"text/css\"><!--", file);
			Assert.Contains("Working hours are 8:30 to 5:00.", file);
			Assert.DoesNotContain("newsSideBar", file);
		}
	}
}
