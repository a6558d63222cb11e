/*
 * Integration tests that drive the running site's editor pages through a logged-in Browser, then
 * check the returned HTML, the database rows and the library files those pages change. Where a
 * test needs fresh data it creates pages with Database.NewItem, whose second argument is the
 * parent page. Otherwise it relies on seeded pages and users whose IDs are written inline. Most
 * tests fetch a form with Get before posting a named button with field values. Tool builds the
 * editor form URLs. The xUnit collection attribute groups these tests with the others that share
 * the one running site, so they do not run in parallel with them.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace LanraZo.Tests
{
	[Collection("Site")]
	public class EditorTests
	{
		/// <summary>
		/// Builds a module 3 URL from a tool type and an item; for example, Tool(2, 1) gives
		/// page.aspx?module=3&amp;type=2&amp;item=1, which is the form the section tests use to add
		/// a section.
		/// </summary>
		private static string Tool(int type, int item)
		{
			return "page.aspx?module=3&type=" + type + "&item=" + item;
		}

		[Fact]
		public void CreateDraftMakesADraftOrSaysWhyNot()
		{
			// A fresh page under parent 2 keeps the draft and lock rows checked below from
			// clashing with seeded data.
			int item = Database.NewItem("Draft Me", 2);
			Browser editor = new Browser().LogIn("editor", "editor");

			string draft = editor.Get("page.aspx?module=2&type=0&item=" + item);
			// Creating a draft (type 0) redirects to the view-draft form (type 1) for the same
			// item, and Location holds the URL reached.
			Assert.Equal("?module=2&type=1&item=" + item, editor.Location.Query);
			Assert.Contains("<h1>Draft Me</h1>", draft);
			// Making the draft also locks the item for user 2, which is the ID the seeded editor
			// account is saved under in the history test.
			Assert.Equal("2", Database.Query("SELECT UserID FROM ItemLock WHERE ItemID = " + item));

			// A second request for the same item is refused now that the draft exists. Seeded
			// items 12 and 17 are locked by another user and awaiting approval, so each gets its
			// own refusal.
			Assert.Contains("This page already has a draft", editor.Get("page.aspx?module=2&type=0&item=" + item));
			Assert.Contains("locked by Grace Groupadmin until", editor.Get("page.aspx?module=2&type=0&item=12"));
			Assert.Contains("waiting for approval", editor.Get("page.aspx?module=2&type=0&item=17"));
		}

		[Fact]
		public void ViewDraftShowsTheDraftOrSaysThereIsNone()
		{
			Browser editor = new Browser().LogIn("editor", "editor");
			// Item 13's draft text differs from its published text, which the branch test expects
			// to read ten days.
			Assert.Contains("Staff earn twelve days of leave a year.", editor.Get("page.aspx?module=2&type=1&item=13"));
			Assert.Contains("This page has no draft.", editor.Get("page.aspx?module=2&type=1&item=3"));
		}

		[Fact]
		public void UploadToLibraryDialogSavesAFileAndRefusesOneTooLarge()
		{
			// The upload dialog needs a section with a library, so the new page is first
			// registered as a section through the admin's section form.
			int section = Database.NewItem("Library Section", 1);
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Tool(2, 1));
			admin.Post("AddSectionButton", "SectionIDTextBox", section.ToString(), "ParentIDTextBox", "1", "SectionNameTextBox", "Library");
			string dialog = "Modules/Editor/UploadToLibraryDialog.aspx?SectionID=" + section + "&Folder=documents";
			admin.Get(dialog);

			// Success shows as a hidden field set to true. The stored name is the text box value
			// plus the uploaded file's .txt extension, so minutes sent as upload.txt becomes
			// minutes.txt.
			Assert.Matches("FileUploadedSuccessfullyHiddenValue\"[^>]*value=\"true\"", Upload(admin, dialog, "minutes", new byte[10]));
			// Climbs from the test binaries' directory to the site's web root so the saved file
			// can be checked on disk.
			string saved = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../003_LanraZo/web/Library/" + section + "/documents/minutes.txt"));
			Assert.Equal(10, new FileInfo(saved).Length);

			// A file that the server would run, or one out of the section's library, is not saved
			Assert.DoesNotMatch("FileUploadedSuccessfullyHiddenValue\"[^>]*value=\"true\"", Upload(admin, dialog, "run", new byte[10], "run.aspx"));
			// The disk is checked as well, since a missing success flag alone would not show that
			// nothing was written.
			Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(saved), "run.aspx")));
			// A Folder of documents/../.. points two levels above the documents folder. The
			// response is ignored, and only the disk is checked for the file.
			string outside = "Modules/Editor/UploadToLibraryDialog.aspx?SectionID=" + section + "&Folder=documents/../..";
			admin.Get(outside);
			Upload(admin, outside, "escaped", new byte[10]);
			Assert.False(File.Exists(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(saved), "../../escaped.txt"))));

			dialog = "Modules/Editor/UploadToLibraryDialog.aspx?SectionID=" + section + "&Folder=images";
			admin.Get(dialog);
			// A 300000-byte file sets the dialog's too-large flag, while the 10-byte files above
			// did not.
			string tooLarge = Upload(admin, dialog, "big", new byte[300000]);
			Assert.Matches("FileSizeIsToLargeHiddenValue\"[^>]*value=\"true\"", tooLarge);

			// The seeded sections have their library folders: two files are stored and downloaded
			dialog = "Modules/Editor/UploadToLibraryDialog.aspx?SectionID=2&Folder=documents";
			admin.Get(dialog);
			Upload(admin, dialog, "agenda", new byte[20]);
			Upload(admin, dialog, "minutes", new byte[30]);
			// The files are fetched over plain HTTP from the Library path to show they are served,
			// not only stored.
			Assert.Equal(20, new HttpClient().GetByteArrayAsync(SiteFixture.Url + "Library/2/documents/agenda.txt").Result.Length);
			Assert.Equal(30, new HttpClient().GetByteArrayAsync(SiteFixture.Url + "Library/2/documents/minutes.txt").Result.Length);
		}

		/// <summary>
		/// Builds the multipart post by hand so the file can go in as bytes. Each field that
		/// Browser.Fields returns is copied as text, the name box and upload button are set, and
		/// the bytes are added as FileToUpload under the given file name. Send returns the response
		/// HTML.
		/// </summary>
		private static string Upload(Browser browser, string dialog, string name, byte[] file, string fileName = "upload.txt")
		{
			MultipartFormDataContent form = new MultipartFormDataContent();
			var fields = browser.Fields();
			fields["FileNameTextBox"] = name;
			fields["UploadButton"] = "Upload";
			foreach (var field in fields) form.Add(new StringContent(field.Value), field.Key);
			form.Add(new ByteArrayContent(file), "FileToUpload", fileName);
			return browser.Send(new HttpRequestMessage(HttpMethod.Post, SiteFixture.Url + dialog) { Content = form });
		}

		[Fact]
		public void EditSectionsRenamesAndAddsSectionsAndRefusesAUsedID()
		{
			// The new page's ID is reused as the section ID, because the form refuses an ID with
			// no page behind it.
			int item = Database.NewItem("Section Page", 1);
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Tool(2, 1));
			string added = admin.Post("AddSectionButton", "SectionIDTextBox", item.ToString(), "ParentIDTextBox", "1", "SectionNameTextBox", "Projects");
			Assert.Contains("value=\"Projects\"", added);
			// Adding a section creates its library's images folder on disk.
			Assert.True(Directory.Exists(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../003_LanraZo/web/Library/" + item + "/images"))));

			// Section 2 is seeded, so reusing its ID is refused.
			Assert.Contains("That section ID is already in use.", admin.Post("AddSectionButton", "SectionIDTextBox", "2", "ParentIDTextBox", "1", "SectionNameTextBox", "Again"));

			// The test takes the section rows as ordered by SectionID, so the count of site 1's
			// sections with smaller IDs is the new section's row index. With three such sections,
			// its fields would be Save3 and Name3.
			string row = Database.Query("SELECT COUNT(*) FROM Section WHERE SiteID = 1 AND SectionID < " + item);
			// A tick changed in a row that is not saved is undone
			Assert.Contains("name=\"ShowInSearch0\" value=\"1\" checked=\"checked\"", admin.Post("Save" + row, "Name" + row, "Current Projects", "ShowInSearch0", ""));
			// The rename in the saved row still reaches the database.
			Assert.Equal("Current Projects", Database.Query("SELECT Name FROM Section WHERE SectionID = " + item));
			// An ID that is not a number is reported as having no page.
			Assert.Contains("There is no page with that ID.", admin.Post("AddSectionButton", "SectionIDTextBox", "x", "ParentIDTextBox", "1", "SectionNameTextBox", "Bad"));
		}

		[Fact]
		public void OrderChildItemsSavesTheNewOrder()
		{
			// The new parent has exactly two children, so Order0 and Order1 are the rows for first
			// and second in creation order.
			int parent = Database.NewItem("Ordered", 2);
			int first = Database.NewItem("First", parent), second = Database.NewItem("Second", parent);
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Tool(1, parent));
			// Giving row 0 the value 2 and row 1 the value 1 swaps them. Query joins rows with
			// newlines, so the result reads second, then first.
			admin.Post("SaveButton", "Order0", "2", "Order1", "1");

			Assert.Equal(second + "\n" + first, Database.Query("SELECT ItemID FROM ItemSite WHERE ParentID = " + parent + " ORDER BY SortOrder"));
		}

		[Fact]
		public void MoveItemMovesTheBranchAndRefusesAMissingParent()
		{
			int item = Database.NewItem("Mover", 2);
			int child = Database.NewItem("Mover Child", item);
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Tool(4, item));
			// Page 9999 does not exist, so the move is refused and the branch stays where it is.
			Assert.Contains("There is no parent page with that ID.", admin.Post("SubmitButton", "ParentIDTextBox", "9999", "MoveOptionDropDownList", "0", "SectionOptionDropDownList", "1"));

			Assert.Contains("The pages were moved.", admin.Post("SubmitButton", "ParentIDTextBox", "7", "MoveOptionDropDownList", "0", "SectionOptionDropDownList", "1"));
			// Moving under page 7 rewrites the child's lineage as the comma-wrapped path root 1,
			// page 7, the moved item, and sets its SectionID to 7. Query separates the two columns
			// with a tab.
			Assert.Equal(",1,7," + item + ",\t7", Database.Query("SELECT Lineage, SectionID FROM ItemSite WHERE ItemID = " + child));
			// An anonymous browser sees the new breadcrumb, so the public page follows the move.
			Assert.Contains("Events</a> &gt; Mover</div>", new Browser().Get("page.aspx?item=" + item));

			// Moved to a lineage of another length, the branch's depths follow it
			int grandchild = Database.NewItem("Mover Grandchild", child);
			admin.Get(Tool(4, item));
			// Page 13 sits at a different depth from page 7, so the child and grandchild must land
			// at depths 5 and 6, still one apart.
			admin.Post("SubmitButton", "ParentIDTextBox", "13", "MoveOptionDropDownList", "0", "SectionOptionDropDownList", "1");
			Assert.Equal("5\n6", Database.Query("SELECT Depth FROM ItemSite WHERE ItemID IN (" + child + ", " + grandchild + ") ORDER BY Depth"));
		}

		[Fact]
		public void CopyItemCopiesABranchToTheOtherSite()
		{
			int item = Database.NewItem("Copied Guide", 2);
			Database.NewItem("Copied Chapter", item);
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Tool(5, item));
			// Parent 100 is the other site's root, so the copied branch starts there.
			Assert.Contains("The pages were copied.", admin.Post("SubmitButton", "ParentIDTextBox", "100", "CopyOptionDropDownList", "0"));

			// The copied chapter is found by title, and the highest ItemID picks the newest copy
			// if earlier runs left others. Its lineage must be site root 100 followed by exactly
			// one ID.
			string lineage = Database.Query("SELECT s.Lineage FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID WHERE s.SiteID = 100 AND i.Title = 'Copied Chapter' ORDER BY s.ItemID DESC LIMIT 1");
			Assert.Matches("^,100,[0-9]+,$", lineage);
			// A missing parent is refused, as in the move test.
			Assert.Contains("There is no parent page with that ID.", admin.Post("SubmitButton", "ParentIDTextBox", "9999", "CopyOptionDropDownList", "1"));
		}

		[Fact]
		public void ShareItemPutsAPageOfTheOtherSiteUnderThisOne()
		{
			// Removing any earlier share of items 101 and 102 into site 1 lets the test run again
			// without hitting the already-on-this-site refusal.
			Database.Execute("DELETE FROM ItemSite WHERE SiteID = 1 AND ItemID IN (101, 102)");
			int parent = Database.NewItem("Shared Here", 2);
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Tool(14, parent));
			// With child pages ticked, page 102 becomes reachable on this site together with 101.
			Assert.Contains("The pages are shared.", admin.Post("SubmitButton", "SiteDropDownList", "100", "ItemIDTextBox", "101", "ShareChildPagesCheckBox", "on"));
			string shared = new Browser().Get("page.aspx?item=102");
			Assert.Contains("Frequently asked questions.", shared);
			// The breadcrumb runs through this site's pages and the new parent down to the shared
			// pair.
			Assert.Matches("Intranet</a> &gt; .*About Us</a> &gt; .*Shared Here</a> &gt; .*Partner Guide</a> &gt; Partner FAQ", shared);
			// Sharing page 101 a second time is refused.
			Assert.Contains("That page is already on this site.", admin.Post("SubmitButton", "SiteDropDownList", "100", "ItemIDTextBox", "101"));
		}

		[Fact]
		public void GetBranchContentShowsTheWholeBranch()
		{
			// Fetched without logging in: Tool(6, 2) shows the content of page 2's whole branch.
			string branch = new Browser().Get(Tool(6, 2));

			Assert.Contains("The department serves the people of the state.", branch);
			Assert.Contains("Staff earn ten days of leave a year.", branch);
			Assert.DoesNotContain("The policies of 1999.", branch);
		}

		[Fact]
		public void RestoreDeletedItemFindsAndRestoresADeletedPage()
		{
			// Marks seeded page 15 as deleted so the restore search can find it.
			Database.Execute("UPDATE ItemSite SET Deleted = 1 WHERE ItemID = 15");
			Browser editor = new Browser().LogIn("editor", "editor");
			editor.Get(Tool(3, 2));
			editor.Post("RunReportButton", "TitleTextBox", "retired");
			// Posting no button but a Restore0 field restores the first result row. Done by the
			// editor from the tool at item 2, it leaves the page deleted.
			editor.Post(null, "Restore0", "Restore");
			Assert.Equal("1", Database.Query("SELECT Deleted FROM ItemSite WHERE ItemID = 15"));

			Browser admin = new Browser().LogIn("admin", "admin");
			// The admin runs the same search from item 1. This time the first row is restored, and
			// the browser is sent on to the page itself.
			admin.Get(Tool(3, 1));
			Assert.Contains("Retired Page", admin.Post("RunReportButton", "TitleTextBox", "retired"));
			admin.Post(null, "Restore0", "Restore");

			Assert.Equal("?item=15", admin.Location.Query);
			Assert.Contains("The retired content.", admin.Html);
		}

		[Fact]
		public void ApprovalToolsListAndApproveTheBranch()
		{
			int item = Database.NewItem("Unapproved Plan", 2);
			// The new page needs approval level 1, and its only save is by a new user whose first
			// name contains markup. The unapproved list must therefore show that name
			// HTML-encoded.
			Database.Execute("UPDATE ItemSite SET RequiredApprovalLevel = 1 WHERE ItemID = " + item + "; INSERT INTO Users (FirstName, LastName) VALUES ('<i>Ivy</i>', 'Ink');" +
				"INSERT INTO ItemHistory (ItemID, Title, Summary, Content, UserID, SaveDate) VALUES (" + item + ", 'Unapproved Plan', '', '', LAST_INSERT_ID(), NOW())");
			Browser admin = new Browser().LogIn("admin", "admin");
			Assert.Contains("Unapproved Plan</a></td>", admin.Get(Tool(7, 1)));
			Assert.Contains("&lt;i&gt;Ivy&lt;/i&gt; Ink</a>", admin.Html);

			admin.Get(Tool(8, item));
			// Approving at level 1 with the branch restricted sets both columns, and the page
			// drops off the unapproved list.
			admin.Post("SubmitButton", "ApprovalLevelDropDownList", "1", "RestrictBranchDropDownList", "1");
			Assert.Equal("1\t1", Database.Query("SELECT ApprovalLevel, Restricted FROM ItemSite WHERE ItemID = " + item));
			Assert.DoesNotContain("Unapproved Plan</a></td>", admin.Get(Tool(7, 1)));
		}

		[Fact]
		public void ExpiredAndOrphanedItemReportsListTheirPages()
		{
			Browser admin = new Browser().LogIn("admin", "admin");
			// Tool 12 lists expired pages, and a date range with none gives the empty message.
			Assert.Contains("Expired Notice", admin.Get(Tool(12, 1)));
			Assert.Contains("No page expires then.", admin.Post("RunReportButton", "StartDateTextBox", "1/1/2000", "EndDateTextBox", "1/2/2000"));
			// Tool 13 lists pages whose parent is missing, naming the absent parent ID.
			Assert.Contains("Lost Page</a> (its parent 99 is gone)", admin.Get(Tool(13, 1)));
		}

		[Fact]
		public void HistoryListsShowsAndRestoresAVersion()
		{
			int item = Database.NewItem("Versioned", 2);
			// The version is saved a day earlier by user 2, so it is older than the page's current
			// text. Query returns the ID that LAST_INSERT_ID selects.
			string version = Database.Query("INSERT INTO ItemHistory (ItemID, Title, Summary, Content, UserID, SaveDate) VALUES (" + item +
				", 'Versioned', '', '<p>The first words.</p>', 2, NOW() - INTERVAL 1 DAY); SELECT LAST_INSERT_ID();");
			Assert.Contains("Versioned text", new Browser().Get("page.aspx?item=" + item));
			Browser admin = new Browser().LogIn("admin", "admin");
			Assert.Contains("Last saved by Eddie Editor.", admin.Get(Tool(11, item)));
			// Tool 10 shows the chosen version's content.
			Assert.Contains("The first words.", admin.Get(Tool(10, item) + "&ItemHistoryID=" + version));

			// Tool 9 restores the version and redirects to the page. The restore is then recorded
			// as the admin's save, and the public page shows the old text.
			admin.Get(Tool(9, item) + "&ItemHistoryID=" + version);
			Assert.Equal("?item=" + item, admin.Location.Query);
			Assert.Contains("The first words.", admin.Html);
			Assert.Contains("Ada Admin", admin.Get(Tool(11, item)));
			Assert.Contains("The first words.", new Browser().Get("page.aspx?item=" + item));
		}

		[Fact]
		public void ViewCurrentEditorsListsLocksAndTurnsEditingOffAndOn()
		{
			Browser admin = new Browser().LogIn("admin", "admin");
			// Tool 15 lists current locks, including the seeded lock on page 12.
			Assert.Contains("Grace Groupadmin", admin.Get(Tool(15, 1)));
			Assert.Contains(">Edit</a>", admin.Get("page.aspx?item=3"));

			admin.Get(Tool(15, 1));
			// The admin's toggle turns editing off across the site, so page 3 shows the notice
			// instead of an Edit link.
			admin.Post("ToggleEditingButton");
			Assert.Contains("Editing is turned off.", admin.Get("page.aspx?item=3"));
			Browser editor = new Browser().LogIn("editor", "editor");
			// The editor's page gives the toggle a prefixed name, so the full name is read from
			// the HTML. Posting it leaves editing off.
			editor.Post(null, Regex.Match(editor.Get(Tool(15, 2)), "name=\"([^\"]*ToggleEditingButton)\"").Groups[1].Value, "");
			Assert.Contains("Editing is turned off.", admin.Get("page.aspx?item=3"));
			admin.Get(Tool(15, 1));
			// A second admin toggle turns editing back on, restoring the state the other tests
			// share.
			admin.Post("ToggleEditingButton");
			Assert.Contains(">Edit</a>", admin.Get("page.aspx?item=3"));
		}

		[Fact]
		public void ItemIsLockedNamesTheEditor()
		{
			// An anonymous request for seeded item 12 reports who holds its lock.
			Assert.Contains("This page is being edited by Grace Groupadmin until", new Browser().Get("page.aspx?module=100&type=5&item=12"));
		}
	}
}
