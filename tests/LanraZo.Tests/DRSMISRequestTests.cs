/*
 * Exercises the request pages of module 7 end to end: users log in and post forms through Browser,
 * and each step is checked both in the returned HTML and in rows read from the equipment database
 * with Query. Print pages are fetched as raw PDF bytes. Tests change shared seeded rows and take
 * new IDs as the current maximum, relying on the Site collection to run them one at a time.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace LanraZo.Tests
{
	[Collection("Site")]
	public class DRSMISRequestTests
	{
		private static string Requests(int type)
		{
			// The type number picks the page: Requests(4) gives page.aspx?module=7&type=4&item=1.
			return "page.aspx?module=7&type=" + type + "&item=1";
		}

		private static string Query(string sql)
		{
			// The columns of a result come back joined by tabs, as the expected strings show; two
			// columns that both hold 1 read as 1, a tab, and 1.
			return Database.Query(sql, "TORVILIOEquipment");
		}

		private static string PdfText(string path)
		{
			// A new HttpClient sends no login session. ASCII decoding lets form values be searched
			// as /V(...) entries, in which PDF escapes parentheses with backslashes.
			return Encoding.ASCII.GetString(new HttpClient().GetByteArrayAsync(SiteFixture.Url + path).Result);
		}

		[Fact]
		public void EditRequestSavesAndSubmitsARequestAndKeepsTheSectionsOfItsPeople()
		{
			Browser pat = new Browser().LogIn("pat", "pat");
			pat.Get(Requests(1));
			Assert.Contains("Eddie Editor", pat.Html);
			// Find hands the picked person to the page, which fills the person's section, division and location
			Assert.Contains("scriptToRun=SetRecipient\" target=\"_blank\" rel=\"opener\"", pat.Html);
			Assert.Contains("CostCenterCodeTextBox\" target=\"_blank\" rel=\"opener\"", pat.Html);
			Assert.Contains("request.open('POST', 'Modules/StaffDirectory/GetUserInformationProcessPage.aspx', false);", pat.Html);
			Assert.Contains("OrgUnitIDHiddenValue: value(orgUnit, 'orgunitid')", pat.Html);
			// The two Scanner rows (2 and 1) merge into one of quantity 3, Docking station without
			// a quantity gets 1, and the Laptop row that has a category is stored with an empty
			// name, which sorts first: /Computer/Laptop/1;Docking station///1;Scanner///3.
			pat.Post("SaveButton", "RecipientIDHiddenValue", "2", "RecipientTextBox", "Eddie Editor", "RecipientOrgUnitIDHiddenValue", "1", "RecipientBureauDropDownList", "BFS", "HardwareCheckBox", "on",
				"Item0", "Scanner", "Quantity0", "2", "Item1", "Docking station", "Item2", "Scanner", "Quantity2", "1",
				"Item3", "Laptop", "EquipmentType3", "MIS", "CategoryType3", "Computer", "SubCategoryType3", "Laptop", "NarrativeDescriptionTextBox", "Scanners for intake");
			// The newest request has the highest ID, and the checks that follow rely on that.
			string requestID = Query("SELECT MAX(RequestID) FROM MISRequest");
			Assert.Contains("Edit Request #" + requestID, pat.Html);
			Assert.Equal("10\t1\t1\tHardware", Query("SELECT r.ContactDivisionID, r.ContactSectionID, r.RecipientSectionID, t.RequestType FROM MISRequest r JOIN MISRequestType t ON t.RequestID = r.RequestID WHERE r.RequestID = " + requestID));
			Assert.Equal("/Computer/Laptop/1;Docking station///1;Scanner///3", Query("SELECT GROUP_CONCAT(CONCAT_WS('/', COALESCE(RequestItemName, ''), COALESCE(CategoryType, ''), COALESCE(SubCategoryType, ''), Quantity) ORDER BY RequestItemName SEPARATOR ';') FROM MISRequestItem WHERE RequestID = " + requestID));

			pat.Get(Requests(1) + "&RequestID=" + requestID);
			pat.Post("SubmitButton");
			// Submitting sets SubmitDate and leaves the contact section as it was saved.
			Assert.Equal("1\t1", Query("SELECT SubmitDate IS NOT NULL, ContactSectionID FROM MISRequest WHERE RequestID = " + requestID));
			string submitted = pat.Get(Requests(1) + "&RequestID=" + requestID);
			Assert.Contains("value=\"Submitted\"", submitted);
			Assert.DoesNotContain("value=\"Save\"", submitted);
			Assert.DoesNotContain("value=\"Save status\"", submitted);
			// A submitted request opens read-only: there are no Save buttons, and the check boxes
			// ignore clicks.
			Assert.Contains("readonly=\"readonly\" onclick=\"return false;\" checked=\"checked\"", submitted);

			// A school user is offered the school bureaus; an item of only a type keeps a name; the schools' contact sees the request
			new Browser().Get("page.aspx?module=1&type=1&UpdateContext=1&UserName=lena");
			// After the context-update request above, this user logs in through the login form of
			// module 1 rather than through LogIn.
			Browser lena = new Browser();
			lena.Get("page.aspx?module=1&type=1");
			lena.Post("LoginButton", "UserNameTextBox", "lena", "PasswordTextBox", "lena-directory");
			string school = lena.Get(Requests(1));
			Assert.Contains("<option value=\"ISD\">ISD</option>", school);
			Assert.DoesNotContain(">Admin</option>", school);
			lena.Post("SaveButton", "RecipientBureauDropDownList", "ISD", "Item0", "Scanner", "EquipmentType0", "MIS");
			requestID = Query("SELECT MAX(RequestID) FROM MISRequest");
			// The saved item's name and its equipment type both read MIS, and the form shows MIS
			// in Item0 when the request is reopened.
			Assert.Equal("ISD\t4\tMIS\tMIS", Query("SELECT r.RecipientBureau, r.ContactID, i.RequestItemName, i.EquipmentType FROM MISRequest r JOIN MISRequestItem i ON i.RequestID = r.RequestID WHERE r.RequestID = " + requestID));
			Assert.Contains("name=\"Item0\" value=\"MIS\"", lena.Get(Requests(1) + "&RequestID=" + requestID));
			lena.Post("SubmitButton");
			Assert.Contains("RequestID=" + requestID + "\">", new Browser().LogIn("grace", "grace").Get(Requests(2) + "&RequestType=Submitted"));
			Assert.Contains("/V(MIS)", PdfText("Modules/DRSMISRequest/PrintRequest.aspx?RequestID=" + requestID));
		}

		[Fact]
		public void TheContactApprovesOrUnsubmitsAndTheClerkRecordsTheStatus()
		{
			// Resets requests 2 and 3 to submitted with no approvals and no deletion, and gives
			// request 2 the codes checked at the end.
			Query("UPDATE MISRequest SET SubmitDate = NOW(), ApprovalDate = NULL, DirectorApprovalDate = NULL, MISCompletionDate = NULL, DeletedDate = NULL WHERE RequestID IN (2, 3);" +
				"UPDATE MISRequest SET CARSAppropriationCode = '999000111', Organization = 'Acme Schools', SubProgram = 'Pilot Program' WHERE RequestID = 2");
			Browser editor = new Browser().LogIn("editor", "editor");
			editor.Get(Requests(1) + "&RequestID=2");
			editor.Post("ApproveButton");
			Assert.Equal("1", Query("SELECT ApprovalDate IS NOT NULL FROM MISRequest WHERE RequestID = 2"));
			Assert.Contains("value=\"Reviewed\"", editor.Get(Requests(1) + "&RequestID=2"));

			editor.Get(Requests(1) + "&RequestID=3");
			editor.Post("UnSubmitButton");
			Assert.Equal("1", Query("SELECT SubmitDate IS NULL FROM MISRequest WHERE RequestID = 3"));

			Browser clara = new Browser().LogIn("clara", "clara");
			clara.Get(Requests(1) + "&RequestID=2");
			// The amount is posted with a currency sign; the status list expects it stored as
			// 1150.0000, with the overall status Approved.
			clara.Post("RequestStatusSaveButton", "DirectorApprovalDropDownList", "Approved", "DirectorApprovalDateTextBox", "12/01/2026", "MISTaskNumberTextBox", "T-42", "ActualCostTextBox", "$1150");
			Assert.Equal("Approved\tT-42\t1150.0000\tApproved", Query("SELECT DirectorApproval, MISTaskNumber, ActualCost, Status FROM MISRequestList WHERE RequestID = 2"));
			// Saving the status leaves the appropriation code, organization and sub-program as
			// they were.
			Assert.Equal("999000111\tAcme Schools\tPilot Program", Query("SELECT CARSAppropriationCode, Organization, SubProgram FROM MISRequest WHERE RequestID = 2"));
		}

		[Fact]
		public void DeleteRemovesAnUnsubmittedRequestAndMarksASubmittedOne()
		{
			string unsubmitted = Query("INSERT INTO MISRequest (RequesterID, RequesterName) VALUES (6, 'Pat Phoneless'); SELECT LAST_INSERT_ID();");
			Browser pat = new Browser().LogIn("pat", "pat");
			pat.Get(Requests(1) + "&RequestID=" + unsubmitted);
			pat.Post("DeleteButton");
			// Deleting an unsubmitted request removes its row and returns to the type 0 page.
			Assert.Equal("?module=7&type=0&item=1", pat.Location.Query);
			Assert.Equal("0", Query("SELECT COUNT(*) FROM MISRequest WHERE RequestID = " + unsubmitted));

			string submitted = Query("INSERT INTO MISRequest (RequesterID, RequesterName, SubmitDate) VALUES (6, 'Pat Phoneless', NOW()); SELECT LAST_INSERT_ID();");
			Assert.DoesNotContain("value=\"Delete\"", pat.Get(Requests(1) + "&RequestID=" + submitted));
			Browser editor = new Browser().LogIn("editor", "editor");
			editor.Get(Requests(1) + "&RequestID=" + submitted);
			editor.Post("DeleteButton");
			// The editor's delete only marks a submitted request as Deleted; its row stays in the
			// list.
			Assert.Equal("Deleted", Query("SELECT Status FROM MISRequestList WHERE RequestID = " + submitted));

			// Another person's request is not pat's to open
			string others = Query("INSERT INTO MISRequest (RequesterID, RequesterName) VALUES (3, 'Lena Directory'); SELECT LAST_INSERT_ID();");
			// Opening another user's request sends the user back to the type 0 page.
			Assert.DoesNotContain("Lena Directory", pat.Get(Requests(1) + "&RequestID=" + others));
			Assert.Equal("?module=7&type=0&item=1", pat.Location.Query);
		}

		[Fact]
		public void EditSystemRequestSavesSubmitsAndLetsOnlyItsAdministratorsApprove()
		{
			Browser pat = new Browser().LogIn("pat", "pat");
			pat.Get(Requests(4));
			Assert.Contains("value=\"Eddie Editor\"", pat.Html);
			Assert.Contains("scriptToRun=SetSystemRequestRequester\" target=\"_blank\" rel=\"opener\"", pat.Html);
			Assert.Contains("scriptToRun=SetSystemRequestContact\" target=\"_blank\" rel=\"opener\"", pat.Html);
			// The requester gets no priority box, and a posted priority is ignored, so Priority
			// stays empty.
			Assert.DoesNotContain("PriorityTextBox", pat.Html);
			pat.Post("SaveButton", "RequestTitleTextBox", "Office list", "RequestTypeDropDownList", "Problem Resolution", "PriorityTextBox", "High");
			string requestID = Query("SELECT MAX(SystemRequestID) FROM SystemRequest");
			Assert.Equal("Office list\tProblem Resolution\t\t6\t2", Query("SELECT RequestTitle, SystemRequestType, Priority, RequesterID, ContactID FROM SystemRequest WHERE SystemRequestID = " + requestID));
			pat.Post("SubmitButton");
			Assert.Equal("Submitted", Query("SELECT Status FROM SystemRequestList WHERE SystemRequestID = " + requestID));
			// Submitted, it is not pat's to delete; another person's request is not his to open
			pat.Post(null, Regex.Match(pat.Html, "name=\"([^\"]*)DoneButton\"").Groups[1].Value + "DeleteButton", "Delete");
			// Once the request is submitted the requester has no Delete button, so the post builds
			// the button name from the DoneButton's prefix; the row still exists afterwards.
			Assert.Equal("1", Query("SELECT COUNT(*) FROM SystemRequest WHERE SystemRequestID = " + requestID));
			Assert.DoesNotContain("Fix the intake screen", pat.Get(Requests(4) + "&RequestID=3"));
			Assert.Equal("?module=7&type=3&item=1", pat.Location.Query);

			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Requests(4) + "&RequestID=" + requestID);
			admin.Post("SaveButton", "ApprovalDropDownList", "Approved", "ApprovalDateTextBox", "12/02/2026", "PriorityTextBox", "Low");
			// An administrator can approve the request and set its priority, and deleting removes
			// a system request's row outright.
			Assert.Equal("Approved\tLow\tApproved", Query("SELECT DirectorApproval, Priority, Status FROM SystemRequestList WHERE SystemRequestID = " + requestID));
			admin.Post("DeleteButton");
			Assert.Equal("?module=7&type=3&item=1", admin.Location.Query);
			Assert.Equal("0", Query("SELECT COUNT(*) FROM SystemRequest WHERE SystemRequestID = " + requestID));
		}

		[Fact]
		public void SearchesAndListsFindRequestsByFieldAndStatusWithinTheBureauGroup()
		{
			Browser editor = new Browser().LogIn("editor", "editor");
			editor.Get(Requests(0));
			// A search posts only the drop-down and the text box, with no button named.
			string byRequester = editor.Post(null, "SearchByDropDownList", "Requester", "SearchForTextBox", "lena");
			Assert.Contains("Internet access for the ...", byRequester);
			Assert.DoesNotContain("Pat Phoneless", byRequester);
			Assert.Contains("No request matches.", editor.Post(null, "SearchByDropDownList", "RequestID", "SearchForTextBox", "999"));

			string completed = editor.Get(Requests(2) + "&RequestType=Completed");
			Assert.Contains("No request has that status.", completed);
			// Completed lists are filtered per user: one account sees no completed request, while
			// another sees one.
			Assert.Contains("Lena Directory", new Browser().LogIn("grace", "grace").Get(Requests(2) + "&RequestType=Completed"));

			editor.Get(Requests(3));
			Assert.Contains("Nightly caseload extract", editor.Post(null, "SearchByDropDownList", "RequestTitle", "SearchForTextBox", "caseload extract"));
			Assert.Contains("Fix the intake screen", editor.Get(Requests(5) + "&RequestType=Completed"));
			string outstanding = editor.Get(Requests(6));
			Assert.Contains("Nightly caseload extract", outstanding);
			Assert.DoesNotContain("Fix the intake screen", outstanding);
		}

		[Fact]
		public void TheNarrativePopupAndTheCostCentreDialogShowTheirValues()
		{
			Assert.Contains("A headset for the phone at the front desk", new Browser().Get("Modules/DRSMISRequest/RequestNarrativeAndJustification.aspx?RequestID=1"));

			Browser dialog = new Browser();
			dialog.Get("Modules/DRSMISRequest/SelectCostCenterCodeDialog.aspx?field=CostCenter");
			// A bureau and office that have a code put it into the hidden value; a bureau alone
			// finds none and shows the message.
			Assert.Contains("value=\"23456\"", dialog.Post("SubmitButton", "BureauDropDownList", "HSP", "OfficeDropDownList", "Field Services"));
			Assert.Contains("That office has no cost centre.", dialog.Post("SubmitButton", "BureauDropDownList", "Admin"));
		}

		[Fact]
		public void DownloadDatabaseListsTheRequestsWithTheirTypesAndItems()
		{
			Browser admin = new Browser().LogIn("admin", "admin");
			string download = admin.Get(Requests(7) + "&BureauGroup=Schools");
			// The database download is an HTML attachment filtered to the Schools bureau group, so
			// a request from another group is absent.
			Assert.Equal("attachment; filename=MIS Request.html", string.Join(",", admin.Response.Content.Headers.GetValues("Content-Disposition")));
			Assert.Contains("<th>dInternet</th>", download);
			Assert.Contains("<td>Internet access for the school lab</td>", download);
			Assert.Contains("<td>Router</td><td>2</td>", download);
			Assert.DoesNotContain("Pat Phoneless", download);
		}

		[Fact]
		public void PrintRequestAndPrintSystemRequestFillTheirForms()
		{
			string request = PdfText("Modules/DRSMISRequest/PrintRequest.aspx?RequestID=2");
			Assert.Contains("/V(Eddie Editor)", request);
			// Parentheses within a value appear escaped with backslashes, as PDF strings require.
			Assert.Contains("/V(Computer \\(Laptop\\))", request);
			Assert.Contains("/V(27 \\(GFY27\\))", request);

			string systemRequest = PdfText("Modules/DRSMISRequest/PrintSystemRequest.aspx?RequestID=2");
			Assert.Contains("/V(Nightly caseload extract)", systemRequest);
			Assert.Contains("/V(regular production)", systemRequest);
		}
	}
}
