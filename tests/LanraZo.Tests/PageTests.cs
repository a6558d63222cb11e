/*
 * Drives the running site through a Browser to check how page.aspx renders content items, reports
 * unknown items and hides restricted or inactive items, and how the login page sets and clears the
 * user cookie. Both classes are in the "Site" xUnit collection, so they never run in parallel with
 * other Site tests. That matters because several tests write rows that others read. Each test
 * builds a new Browser, so no cookies carry over between tests. Tests that need a user call LogIn
 * first.
 */
using System;
using System.Linq;
using System.Net;
using Xunit;

namespace LanraZo.Tests
{
	[Collection("Site")]
	public class PageTests
	{
		[Fact]
		public void AnItemShowsItsTitleAndContent()
		{
			string html = new Browser().Get("page.aspx?item=3");

			Assert.Contains("<h1>Staff Handbook</h1>", html);
			Assert.Contains("Working hours are 8:30 to 5:00.", html);

			// A new item gets a summary holding quotes and a tag. The file media view must put it
			// in a content attribute with quotes and each less-than sign encoded, but not the
			// greater-than signs, so the summary is never written raw.
			int item = Database.NewItem("Quoted Summary", 2);
			Database.Execute("UPDATE Item SET Summary = 'Say \"hi\" <b>now</b>' WHERE ItemID = " + item);
			Assert.Contains("content=\"Say &quot;hi&quot; &lt;b>now&lt;/b>\"", new Browser().Get("page.aspx?media=file&item=" + item));
		}

		[Fact]
		public void AnUnknownItemShowsPageNotFound()
		{
			// An item id with no row, 999 here, must give the not-found text.
			Assert.Contains("Page not found", new Browser().Get("page.aspx?item=999"));
		}

		[Fact]
		public void RestrictedAndInactivePagesNeedAuthority()
		{
			// Without a login, item 4 renders under a Restricted heading and item 5 under an
			// Inactive heading instead of their own titles. The admin account then sees both real
			// titles, so the gate depends on the user, not on the item alone.
			Browser anonymous = new Browser();
			Assert.Contains("<h1>Restricted page</h1>", anonymous.Get("page.aspx?item=4"));
			Assert.Contains("<h1>Inactive page</h1>", anonymous.Get("page.aspx?item=5"));

			Browser admin = new Browser().LogIn("admin", "admin");
			Assert.Contains("<h1>Budget Planning</h1>", admin.Get("page.aspx?item=4"));
			Assert.Contains("<h1>Old Policies</h1>", admin.Get("page.aspx?item=5"));
		}
	}

	[Collection("Site")]
	public class LoginTests
	{
		/// <summary>
		/// Later tests append URL, Logout and other query values to this login address.
		/// </summary>
		private const string LOGIN = "page.aspx?module=1&type=0";

		[Fact]
		public void TheRightPasswordSetsTheCookieAndTheNextPageKnowsTheUser()
		{
			Browser browser = new Browser();
			browser.Get(LOGIN);
			browser.Post("LoginButton", "UserNameTextBox", "editor", "PasswordTextBox", "editor");

			// After a good password the browser ends on page.aspx, and the LanraZoUser cookie
			// exists for the site. The editor can now read inactive item 5.
			Assert.Equal("/page.aspx", browser.Location.AbsolutePath);
			Assert.NotNull(browser.Cookies.GetCookies(new Uri(SiteFixture.Url))["LanraZoUser"]);
			Assert.Contains("<h1>Old Policies</h1>", browser.Get("page.aspx?item=5"));

			// A destination or referrer off this site is not followed
			browser.Get(LOGIN + "&URL=" + Uri.EscapeDataString("http://outside.invalid/page.aspx"));
			browser.Post("LoginButton", "UserNameTextBox", "editor", "PasswordTextBox", "editor");
			// Only the host is compared, so any page of the fixture site passes. What matters is
			// that the redirect stays on it.
			Assert.Equal(new Uri(SiteFixture.Url).Host, browser.Location.Host);
			browser.Get(LOGIN);
			browser.Post("LoginButton", "UserNameTextBox", "editor", "PasswordTextBox", "editor", "ReferrerHiddenValue", "http://outside.invalid/");
			Assert.Equal(new Uri(SiteFixture.Url).Host, browser.Location.Host);
		}

		[Fact]
		public void AWrongPasswordAnUnknownUserAndAnEmptyFieldAreRefused()
		{
			Browser browser = new Browser();
			browser.Get(LOGIN);
			// An empty password returns the login form with no error class, so a blank field is
			// refused without being reported as a wrong password.
			string html = browser.Post("LoginButton", "UserNameTextBox", "editor", "PasswordTextBox", "");
			Assert.Contains("<h1>Log in</h1>", html);
			Assert.DoesNotContain("class=\"error\"", html);
			Assert.Contains("The password is not correct.", browser.Post("LoginButton", "UserNameTextBox", "editor", "PasswordTextBox", "wrong"));
			Assert.Contains("There is no user with that user name.", browser.Post("LoginButton", "UserNameTextBox", "nobody", "PasswordTextBox", "x"));
			// None of the three refusals may leave a user cookie behind.
			Assert.Null(browser.Cookies.GetCookies(new Uri(SiteFixture.Url))["LanraZoUser"]);
		}

		[Fact]
		public void LogoutClearsTheCookieAndTheUsersLocks()
		{
			Browser browser = new Browser().LogIn("editor", "editor");
			// A lock on item 3 held by user 2, the editor account, is planted so that the logout
			// can be seen to remove it. REPLACE overwrites a lock left by an earlier run.
			Database.Execute("REPLACE INTO ItemLock (ItemID, UserID, ExpirationDate) VALUES (3, 2, NOW() + INTERVAL 1 HOUR)");

			browser.Get(LOGIN + "&Logout=true");

			// The cookie may be removed or kept with an empty value, and either passes. Item 5
			// must again show as inactive.
			Assert.True(string.IsNullOrEmpty(browser.Cookies.GetCookies(new Uri(SiteFixture.Url))["LanraZoUser"]?.Value));
			Assert.Contains("<h1>Inactive page</h1>", browser.Get("page.aspx?item=5"));
			Assert.Equal("0", Database.Query("SELECT COUNT(*) FROM ItemLock WHERE UserID = 2"));
		}
	}
}
