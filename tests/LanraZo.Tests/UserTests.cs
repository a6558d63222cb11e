/*
 * Tests directory login and the user, group and item authority editors of module 1, reached
 * through page.aspx with the type numbers held in the constants. Each test first resets the rows
 * it relies on. It then checks both the working path and the refusal for accounts without rights,
 * often by putting another account's form into Browser.Html before posting. Results are read
 * straight from the database, where Query joins columns with tabs and rows with newlines.
 */
using System;
using Xunit;

namespace LanraZo.Tests
{
	[Collection("Site")]
	public class UserTests
	{
		private const string LDAP_LOGIN = "page.aspx?module=1&type=1";
		private const string EDIT_USER = "page.aspx?module=1&type=2";
		private const string EDIT_GROUP = "page.aspx?module=1&type=5&GroupID=3";
		private const string AUTHORITIES = "page.aspx?module=1&type=6&item=2";

		[Fact]
		public void LdapLoginChecksTheDirectoryPasswordInTheContextThatUpdateContextStores()
		{
			// The lena account gets a stored context in which the directory password fails, so the
			// first login must be refused.
			Database.Execute("UPDATE Users SET Context = 'OU=Former,O=LanraZo' WHERE UserName = 'lena'");
			Browser browser = new Browser();
			browser.Get(LDAP_LOGIN);
			Assert.Contains("The password is not correct.", browser.Post("LoginButton", "UserNameTextBox", "lena", "PasswordTextBox", "lena-directory"));

			// UpdateContext reads the user's context from the directory and stores it, and the
			// stored value is compared in lower case. A user the directory lacks, such as admin,
			// gets a message instead.
			Assert.Contains("The user's context was updated from the directory.", new Browser().Get(LDAP_LOGIN + "&UpdateContext=1&UserName=lena"));
			Assert.Equal("ou=staff,o=lanrazo", Database.Query("SELECT LOWER(Context) FROM Users WHERE UserName = 'lena'"));
			Assert.Contains("The directory has no such user.", new Browser().Get(LDAP_LOGIN + "&UpdateContext=1&UserName=admin"));

			browser.Get(LDAP_LOGIN);
			Assert.Contains("The password is not correct.", browser.Post("LoginButton", "UserNameTextBox", "lena", "PasswordTextBox", "wrong"));
			// With the updated context the directory password is accepted, and the page then shows
			// the directory's display name.
			browser.Post("LoginButton", "UserNameTextBox", "lena", "PasswordTextBox", "lena-directory");
			Assert.Contains("Lena Directory", browser.Get("page.aspx?item=1"));

			browser.Get(LDAP_LOGIN + "&URL=" + Uri.EscapeDataString("http://outside.invalid/"));
			// Cancel on a login page whose URL points off the site must still leave the browser on
			// the fixture host.
			browser.Post("CancelButton");
			Assert.Equal(new Uri(SiteFixture.Url).Host, browser.Location.Host);
		}

		[Fact]
		public void EditUserAddsChecksEditsAndDeletesAUser()
		{
			// LIKE 'newbie%' clears every leftover row from earlier runs.
			Database.Execute("DELETE FROM Users WHERE UserName LIKE 'newbie%'");
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(EDIT_USER);
			// A three-digit phone is refused. A taken user name is then refused even with a valid
			// phone.
			string html = admin.Post("SubmitButton", "UserNameTextBox", "newbie", "FirstNameTextBox", "Nora", "LastNameTextBox", "Newbie", "PhoneTextBox", "555");
			Assert.Contains("The phone number is not valid.", html);
			html = admin.Post("SubmitButton", "UserNameTextBox", "editor", "PhoneTextBox", "(217) 555-0199");
			Assert.Contains("That user name is already in use.", html);

			admin.Post("SubmitButton", "UserNameTextBox", "Newbie", "PhoneTextBox", "(217) 555-0199", "PasswordTextBox", "secret");
			// The mixed-case user name is stored in lower case, and the phone is stored as its ten
			// digits with the punctuation and spaces removed.
			string userID = Database.Query("SELECT UserID FROM Users WHERE UserName = 'newbie' AND Phone = '2175550199' AND Password = 'secret' AND Deleted = 0");
			// Success redirects to type 4 with the new user's id.
			Assert.Equal("?module=1&type=4&item=1&userid=" + userID, admin.Location.Query);

			Assert.Contains("value=\"newbie\"", admin.Get(EDIT_USER + "&UserID=" + userID));
			admin.Post("DeleteButton");
			// Delete only sets Deleted to 1.
			Assert.Equal("1", Database.Query("SELECT Deleted FROM Users WHERE UserID = " + userID));

			Browser editor = new Browser().LogIn("editor", "editor");
			editor.Get(EDIT_USER);
			// The editor is redirected to page.aspx with an empty query instead of getting the
			// form.
			Assert.Equal("/page.aspx", editor.Location.AbsolutePath);
			Assert.Equal("", editor.Location.Query);
		}

		[Fact]
		public void EditGroupIsForGroupAdminsAndChangesNameAndMembers()
		{
			// Group 3 is reset to a known name, with user 2 as a member and user 1 removed.
			Database.Execute("UPDATE LanraZoGroup SET Name = 'Web Team' WHERE GroupID = 3; REPLACE INTO GroupMember VALUES (3, 2, 0); DELETE FROM GroupMember WHERE GroupID = 3 AND UserID = 1");
			Assert.Contains("Log in to edit groups.", new Browser().Get(EDIT_GROUP));
			Browser editor = new Browser().LogIn("editor", "editor");
			Assert.Contains("You may not edit this group.", editor.Get(EDIT_GROUP));

			Browser grace = new Browser().LogIn("grace", "grace");
			string html = grace.Get(EDIT_GROUP);
			// The form of a group admin, posted by another, saves nothing
			editor.Html = html;
			// The editor's post changes nothing: the name stays as it was.
			editor.Post("SaveButton", "GroupTextBox", "Taken");
			Assert.Equal("Web Team", Database.Query("SELECT Name FROM LanraZoGroup WHERE GroupID = 3"));
			Assert.Contains("Eddie Editor (editor)", html);
			// A name of only a space counts as missing.
			Assert.Contains("A group name is required.", grace.Post("SaveButton", "GroupTextBox", " "));
			// deleteMembership2 removes user 2 and newUser1 adds user 1, leaving users 1 and 4.
			grace.Post("SaveButton", "GroupTextBox", "Web Team 2", "deleteMembership2", "on", "newUser1", "1");
			Assert.Equal("Web Team 2", Database.Query("SELECT Name FROM LanraZoGroup WHERE GroupID = 3"));
			Assert.Equal("1\n4", Database.Query("SELECT UserID FROM GroupMember WHERE GroupID = 3 ORDER BY UserID"));

			// Without a GroupID the same account is refused.
			Assert.Contains("You may not edit this group.", grace.Get("page.aspx?module=1&type=5"));

			// An administrator creates a group with two members
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get("page.aspx?module=1&type=5&item=1");
			// Each newUserN field adds user N. The new group is taken to be the one with the
			// highest id.
			admin.Post("SaveButton", "GroupTextBox", "New Team", "newUser2", "1", "newUser4", "1");
			Assert.Equal("New Team\t2\nNew Team\t4", Database.Query("SELECT g.Name, m.UserID FROM LanraZoGroup g JOIN GroupMember m ON m.GroupID = g.GroupID WHERE g.GroupID = (SELECT MAX(GroupID) FROM LanraZoGroup) ORDER BY m.UserID"));
			// Saved again, the new group is changed, not added once more
			admin.Post("SaveButton", "GroupTextBox", "Newer Team");
			// Each SUM over a comparison counts the rows with that name: no New Team is left and
			// exactly one Newer Team exists.
			Assert.Equal("0\t1", Database.Query("SELECT SUM(Name = 'New Team'), SUM(Name = 'Newer Team') FROM LanraZoGroup"));
		}

		[Fact]
		public void EditItemUserAuthorityListsAndChangesAuthoritiesAndAddUserAuthorityGrantsOne()
		{
			// Authorities of users 2 and 4 are cleared. User 2 then gets authority 2 on item 2,
			// and a new user whose last name holds quotes and markup gets authority 1 there.
			Database.Execute("DELETE FROM ItemAuthority WHERE UserID IN (2, 4); INSERT INTO ItemAuthority (ItemID, UserID, Authority) VALUES (2, 2, 2);" +
				"INSERT INTO Users (FirstName, LastName, UserName) VALUES ('Quinn', '\"Q\" <b>Quote</b>', 'quinn'); INSERT INTO ItemAuthority (ItemID, UserID, Authority) VALUES (2, LAST_INSERT_ID(), 1)");
			// Without Approve authority on item 2, the editor is refused the page.
			Assert.Contains("You need Approve authority", new Browser().LogIn("editor", "editor").Get(AUTHORITIES));

			Browser admin = new Browser().LogIn("admin", "admin");
			string html = admin.Get(AUTHORITIES);
			Assert.Contains("name=\"newAuthority2\"", html);
			// The name with markup must appear entity-encoded and never raw.
			Assert.Contains("Quinn &quot;Q&quot; &lt;b&gt;Quote&lt;/b&gt; (quinn)", html);
			Assert.DoesNotContain("<b>Quote</b>", html);
			// newAuthority2 sets user 2's level to 3 in place of 2.
			admin.Post("SaveButton", "newAuthority2", "3");
			Assert.Equal("3", Database.Query("SELECT Authority FROM ItemAuthority WHERE ItemID = 2 AND UserID = 2"));
			// The page for item 3 then shows user 2's Approve authority as coming from item 2.
			Assert.Contains("Eddie Editor: Approve from <a href=\"page.aspx?item=2\">About Us</a>", admin.Get("page.aspx?module=1&type=6&item=3"));

			// An anonymous post naming user 1 as approver grants nothing. The same kind of post
			// from the admin's browser stores the authority.
			new Browser().PostTo("Modules/User/AddUserAuthority.aspx", "UserID", "4", "ItemID", "3", "Authority", "5", "ApprovingUserID", "1");
			Assert.Equal("0", Database.Query("SELECT COUNT(*) FROM ItemAuthority WHERE ItemID = 3 AND UserID = 4"));
			admin.PostTo("Modules/User/AddUserAuthority.aspx", "UserID", "4", "ItemID", "3", "Authority", "1", "ApprovingUserID", "1");
			Assert.Equal("1", Database.Query("SELECT Authority FROM ItemAuthority WHERE ItemID = 3 AND UserID = 4"));
		}

		[Fact]
		public void AuthorityOverABranchShowsItsRestrictedPagesAndTheAuthorityPlaceholders()
		{
			// Once the grace account has no authority rows, item 4 shows as restricted.
			Database.Execute("DELETE FROM ItemAuthority WHERE UserID = 4");
			Browser grace = new Browser().LogIn("grace", "grace");
			Assert.Contains("<h1>Restricted page</h1>", grace.Get("page.aspx?item=4"));

			// Authority 3 on item 2 opens item 4 and adds an Authorities link there, but not on
			// item 1.
			Database.Execute("INSERT INTO ItemAuthority (ItemID, UserID, Authority) VALUES (2, 4, 3)");
			string page = grace.Get("page.aspx?item=4");
			Assert.Contains("<h1>Budget Planning</h1>", page);
			Assert.Contains(">Authorities</a>", page);
			Assert.DoesNotContain(">Authorities</a>", grace.Get("page.aspx?item=1"));
		}
	}
}
