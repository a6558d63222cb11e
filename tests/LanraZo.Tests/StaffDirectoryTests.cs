/*
 * Exercises the staff directory through Staff(type), which builds a page.aspx address with module
 * 4, item 1 and the given type number. It also calls the directory's standalone dialog, location
 * code search, SOAP service and process page. Tests log in as anonymous, editor, admin and other
 * accounts to check division limits: an editor gets refusals for people, job titles, locations and
 * org units of other divisions, while the admin account adds and deletes divisions. Several tests
 * copy an admin's rendered form into the editor's Browser.Html before posting. The post then
 * carries fields the editor's own page never offered, and the stored rows must still be unchanged.
 * The statements at the start of a test reset rows that an earlier run may have left.
 */
using System;
using System.Net.Http;
using System.Text;
using Xunit;

namespace LanraZo.Tests
{
	[Collection("Site")]
	public class StaffDirectoryTests
	{
		private static string Staff(int type)
		{
			return "page.aspx?module=4&type=" + type + "&item=1";
		}

		[Fact]
		public void ViewStaffShowsTheProfileWithPrivateNumbersForTheDivisionAndAdminDetailsForAdmins()
		{
			// An anonymous view of user 2 shows the public phone line but neither the private
			// number nor the Groups section. A logged-in account then sees the private number, and
			// the admin account sees group membership.
			string anonymous = new Browser().Get(Staff(1) + "&UserID=2");
			Assert.Contains("<h1>Eddie Editor</h1>", anonymous);
			Assert.Contains("<li>Case Manager</li>", anonymous);
			Assert.Contains("(217) 555-0111 ext 12 Voice", anonymous);
			Assert.DoesNotContain("555-0999", anonymous);
			Assert.DoesNotContain("<h2>Groups</h2>", anonymous);

			Assert.Contains("555-0999", new Browser().LogIn("grace", "grace").Get(Staff(1) + "&UserID=2"));
			Assert.Contains("<li>LanraZo Administrators</li>", new Browser().LogIn("admin", "admin").Get(Staff(1) + "&UserID=1"));
		}

		[Fact]
		public void SearchStaffFindsPeopleAndPlacesAndGoesStraightToASingleMatch()
		{
			Browser browser = new Browser();
			// A search that matches exactly one person redirects straight to that person's view
			// page instead of listing results.
			browser.Get(Staff(0) + "&search=eddie");
			Assert.Equal("?module=4&type=1&item=1&userid=2", browser.Location.Query);

			browser.Get(Staff(0));
			// The division filter narrows the matches. User 6 also contains an 'e' but is kept in
			// division 20, as the edit test shows, so only the two people of division 10 appear.
			string people = browser.Post("SearchButton", "SearchTextBox", "e", "DivisionDropDownList", "10");
			Assert.Contains("Editor, Eddie", people);
			Assert.Contains("Staffer, Sam", people);
			Assert.DoesNotContain("Phoneless, Pat", people);

			// A city search with a single matching location redirects to that location's page.
			browser.Post("SearchButton", "TypeDropDownList", "LocationCity", "SearchTextBox", "chicago", "DivisionDropDownList", "");
			Assert.Equal("?module=4&type=8&item=1&LocationID=2", browser.Location.Query);
			// The form is fetched again because the last post left the browser on the location
			// page, and the next Post needs the search form.
			browser.Get(Staff(0));
			Assert.Contains("No one matches your search.", browser.Post("SearchButton", "SearchTextBox", "nobody"));
		}

		[Fact]
		public void SearchStaffDialogListsPeopleAndAnswersTheCallBackWithTheResultsOnly()
		{
			// The dialog writes each match as an argument list for the script named by
			// scriptToRun. With IsCallBack=true it returns only result rows, so the trimmed body
			// starts with a table row.
			string dialog = new Browser().Get("Modules/StaffDirectory/SearchStaffDialog.aspx?Search=eddie&scriptToRun=pick");
			Assert.Contains("Editor, Eddie", dialog);
			Assert.Contains("(2, 'Eddie Editor', 'editor')", dialog);
			string callBack = new Browser().Get("Modules/StaffDirectory/SearchStaffDialog.aspx?Search=sam&IsCallBack=true");
			Assert.StartsWith("<tr><td>", callBack.Trim());
			Assert.Contains("Staffer, Sam", callBack);
		}

		[Fact]
		public void AddStaffAndEditStaffAddEditAndDeleteAPerson()
		{
			// A nina row left by an earlier run gets a null name and is marked deleted, so the
			// user name is free again.
			Database.Execute("UPDATE Users SET UserName = NULL, Deleted = 1 WHERE UserName = 'nina'");
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Staff(3));
			// Choosing a division first redirects to the add form for that division.
			admin.Post("SubmitButton", "DivisionDropDownList", "10");
			Assert.Equal("?module=4&type=2&item=1&divisionid=10", admin.Location.Query);

			// A taken user name is refused before anything is saved.
			Assert.Contains("That user name is already in use.", admin.Post("SubmitButton", "UserNameTextBox", "editor", "FirstNameTextBox", "Nina"));
			// On a valid post the browser lands on the new person's view page. The id is read back
			// from the row that is not deleted.
			admin.Post("SubmitButton", "UserNameTextBox", "nina", "FirstNameTextBox", "Nina", "LastNameTextBox", "Newhire", "PhoneNumber1", "(217) 555-0123", "JobTitleNew", "3", "Location1", "1");
			string userID = Database.Query("SELECT UserID FROM Users WHERE UserName = 'nina' AND Deleted = 0");
			Assert.Equal("?module=4&type=1&item=1&userid=" + userID, admin.Location.Query);
			Assert.Contains("<li>Clerk</li>", admin.Html);
			Assert.Contains("(217) 555-0123", admin.Html);

			admin.Get(Staff(2) + "&UserID=" + userID);
			Assert.Matches("<select name=\"JobTitleNew\">.*<option value=\"1\">Case Manager</option>", admin.Html);
			// JobTitleNew adds a title without replacing the old one, so both the earlier title
			// and the new one are listed afterwards.
			admin.Post("SubmitButton", "LastNameTextBox", "Renamed", "JobTitleNew", "1");
			Assert.Contains("Nina Renamed", admin.Html);
			Assert.Contains("<li>Case Manager</li>", admin.Html);
			Assert.Contains("<li>Clerk</li>", admin.Html);
			admin.Get(Staff(2) + "&UserID=" + userID);
			// Delete only sets Deleted to 1 and leaves the row in place.
			admin.Post("DeleteButton");
			Assert.Equal("1", Database.Query("SELECT Deleted FROM Users WHERE UserID = " + userID));

			// An editor of another division neither saves nor deletes pat, whatever division the form names
			Browser editor = new Browser().LogIn("editor", "editor");
			Assert.Contains("This person is not in your division.", editor.Get(Staff(2) + "&UserID=6"));
			string form = admin.Get(Staff(2) + "&UserID=6");
			// Html is swapped for the admin's copy of user 6's form. The editor's post then
			// carries that form's values plus a DivisionID naming the editor's own division.
			editor.Html = form;
			editor.Post("SubmitButton", "DivisionID", "10", "LastNameTextBox", "Moved");
			editor.Get(Staff(2) + "&UserID=6");
			editor.Html = form;
			editor.Post("DeleteButton", "DivisionID", "10");
			// Query joins columns with tabs. The row must keep division 20, its old last name and
			// Deleted = 0.
			Assert.Equal("20\tPhoneless\t0", Database.Query("SELECT DivisionID, LastName, Deleted FROM Users WHERE UserID = 6"));
		}

		[Fact]
		public void ChangeDivisionMovesAPerson()
		{
			// Query runs both statements and returns the id of the inserted person.
			string userID = Database.Query("INSERT INTO Users (FirstName, LastName, DivisionID) VALUES ('Max', 'Mover', 10); SELECT LAST_INSERT_ID();");
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Staff(4) + "&UserID=" + userID);
			// A post without a new division reports the missing choice and moves nobody.
			Assert.Contains("Choose the new division.", admin.Post("SubmitButton"));
			admin.Post("SubmitButton", "NewDivisionDropDownList", "20");

			Assert.Equal("20", Database.Query("SELECT DivisionID FROM Users WHERE UserID = " + userID));
			Assert.Contains("Administration", admin.Html);
		}

		[Fact]
		public void EditDivisionAddsRenamesAndKeepsDivisionsInUse()
		{
			// Division 30 is removed first so that the add below cannot collide with a row from an
			// earlier run.
			Database.Execute("DELETE FROM Division WHERE DivisionID = 30");
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Staff(5));
			admin.Post("AddDivisionButton", "DivisionIDTextBox", "30", "DivisionNameTextBox", "Outreach");
			Assert.Equal("Outreach", Database.Query("SELECT Name FROM Division WHERE DivisionID = 30"));
			Assert.Contains("That division ID is already in use.", admin.Post("AddDivisionButton", "DivisionIDTextBox", "10", "DivisionNameTextBox", "Again"));

			// A null button posts only Delete0. The first listed division still has people or
			// places and is kept, while Delete2, the third row, removes division 30.
			Assert.Contains("still has people or places", admin.Post(null, "Delete0", "Delete"));
			admin.Post(null, "Delete2", "Delete");
			Assert.Equal("0", Database.Query("SELECT COUNT(*) FROM Division WHERE DivisionID = 30"));
			Browser editor = new Browser().LogIn("editor", "editor");
			// The editor's own request is refused, and the admin's form posted from the editor's
			// browser adds nothing.
			Assert.Contains("Only staff directory administrators", editor.Get(Staff(5)));
			editor.Html = admin.Get(Staff(5));
			editor.Post("AddDivisionButton", "DivisionIDTextBox", "31", "DivisionNameTextBox", "Sneaky");
			Assert.Equal("0", Database.Query("SELECT COUNT(*) FROM Division WHERE DivisionID = 31"));
		}

		[Fact]
		public void EditJobTitleRefusesADuplicateAndAnotherDivisionsTitle()
		{
			// Driver is removed first so that the save below creates it again.
			Database.Execute("DELETE FROM JobTitle WHERE Name = 'Driver'");
			Browser editor = new Browser().LogIn("editor", "editor");
			editor.Get(Staff(7));
			Assert.Contains("That job title already exists in the division.", editor.Post("SubmitButton", "JobTitleNameTextBox", "Clerk"));
			editor.Post("SubmitButton", "JobTitleNameTextBox", "Driver");
			// A title saved by the editor goes into the editor's division, 10, although the post
			// names no division.
			Assert.Equal("10", Database.Query("SELECT DivisionID FROM JobTitle WHERE Name = 'Driver'"));

			// Title 2 belongs to another division, so the editor gets a refusal instead of the
			// form.
			Assert.Contains("This job title is not in your division.", editor.Get(Staff(7) + "&JobTitleID=2"));

			// Nor is one of a division listed after the editor's own, nor a location of it
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Staff(5));
			// If division 40 remains from an earlier run, this add is refused as a duplicate. The
			// inserts below only need the division row to exist.
			admin.Post("AddDivisionButton", "DivisionIDTextBox", "40", "DivisionNameTextBox", "Zoning");
			string title = Database.Query("INSERT INTO JobTitle (Name, DivisionID) VALUES ('Inspector', 40); SELECT LAST_INSERT_ID();");
			Assert.Contains("This job title is not in your division.", editor.Get(Staff(7) + "&JobTitleID=" + title));
			string location = Database.Query("INSERT INTO Location (Name, DivisionID) VALUES ('Zoning Office', 40); SELECT LAST_INSERT_ID();");
			Assert.Contains("This location is not in your division.", editor.Get(Staff(8) + "&LocationID=" + location));
		}

		[Fact]
		public void EditLocationChecksTheZipAndSavesTheLocationCodes()
		{
			// The code is removed first so that the check below matches a single row.
			Database.Execute("DELETE FROM LocationCode WHERE Code = '555-XY-555-XY-5'");
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Staff(8) + "&LocationID=1");
			// A zip code that is not numeric is refused.
			Assert.Contains("The zip code is not valid.", admin.Post("SubmitButton", "ZipCodeTextBox", "abc"));
			// LocationCodeNew, DescriptionNew and UserIDNew fill the blank row for a new code.
			// Saving adds it to location 1, and the existing code is still there exactly once.
			admin.Post("SubmitButton", "ZipCodeTextBox", "62701", "LocationCodeNew", "555-XY-555-XY-5", "DescriptionNew", "Loading dock", "UserIDNew", "5");

			Assert.Equal("1\t5\tLoading dock", Database.Query("SELECT LocationID, UserID, Description FROM LocationCode WHERE Code = '555-XY-555-XY-5'"));
			Assert.Equal("1", Database.Query("SELECT COUNT(*) FROM LocationCode WHERE Code = '123-AB-456-CD-E'"));
		}

		[Fact]
		public void EditOrgUnitRenamesAndRefusesADuplicateName()
		{
			// Org unit 2 gets its starting name back so that the rename works on every run.
			Database.Execute("UPDATE OrgUnit SET Name = 'Records' WHERE OrgUnitID = 2");
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Staff(9) + "&OrgUnitID=2");
			// Renaming to another org unit's name is refused.
			Assert.Contains("That org unit name is already in use.", admin.Post("SubmitButton", "OrgUnitNameTextBox", "Intake"));
			admin.Post("SubmitButton", "OrgUnitNameTextBox", "Archives");
			// The rename leaves the parent at 1.
			Assert.Equal("Archives\t1", Database.Query("SELECT Name, ParentID FROM OrgUnit WHERE OrgUnitID = 2"));

			// Another division's org unit is shown, and kept, as not the editor's
			Browser editor = new Browser().LogIn("editor", "editor");
			Assert.Contains("This org unit is not in your division.", editor.Get(Staff(9) + "&OrgUnitID=3"));
			// The editor posts the admin's form for org unit 3, and the name must stay unchanged.
			editor.Html = admin.Get(Staff(9) + "&OrgUnitID=3");
			editor.Post("SubmitButton", "OrgUnitNameTextBox", "Taken");
			Assert.Equal("Budget Office", Database.Query("SELECT Name FROM OrgUnit WHERE OrgUnitID = 3"));
		}

		[Fact]
		public void SearchLocationCodeSearchesByCodeWhenGivenOne()
		{
			// A search containing a location code, even with other words before it, is run by
			// code, and the SearchBy list is preset to LocationCode. An explicit
			// SearchBy=LocationName searches by name instead.
			string byCode = new Browser().Get("Modules/StaffDirectory/SearchLocationCode.aspx?Search=at+123-AB-456-CD-E");
			Assert.Contains("Springfield front office", byCode);
			Assert.Contains("<option selected=\"selected\" value=\"LocationCode\">", byCode);
			Assert.Contains("Chicago warehouse", new Browser().Get("Modules/StaffDirectory/SearchLocationCode.aspx?Search=chicago&SearchBy=LocationName"));
		}

		[Fact]
		public void TheUserInformationServiceAnswersOverSoapAndAsXml()
		{
			Browser browser = new Browser();
			// This is a SOAP 1.1 envelope calling GetInformation for user 2. The SOAPAction header
			// names the operation that the ASMX service dispatches to.
			string soap = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
				"<GetInformation xmlns=\"http://tempuri.org/\"><userID>2</userID></GetInformation></soap:Body></soap:Envelope>";
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, SiteFixture.Url + "Modules/StaffDirectory/GetUserInformationService.asmx") { Content = new StringContent(soap, Encoding.UTF8, "text/xml") };
			request.Headers.Add("SOAPAction", "\"http://tempuri.org/GetInformation\"");
			string answer = browser.Send(request);
			Assert.Contains("<firstname>Eddie</firstname>", answer);
			Assert.Contains("<code>123-AB-456-CD-E</code>", answer);

			// The process page answers a plain form post of UserID with the user's details as XML.
			Assert.Contains("<divisionname>Field Services</divisionname>", browser.PostTo("Modules/StaffDirectory/GetUserInformationProcessPage.aspx", "UserID", "2"));
		}
	}
}
