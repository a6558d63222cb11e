/*
 * Integration tests for the site's equipment module, reached as module 6 with a type per form.
 * They post forms through a logged-in Browser, then check the HTML, the rows in the module's own
 * database and the printed PDF forms. Query runs SQL against that separate database, and
 * FieldValue reads a filled field out of the PDF bytes. Several tests first delete rows an earlier
 * run left behind so they can run again against the same data. The loan and move tests save a
 * transaction, print it, then try to delete it.
 */
using System;
using System.Text;
using Xunit;

namespace LanraZo.Tests
{
	[Collection("Site")]
	public class EquipmentTests
	{
		/// <summary>
		/// Always item 1: Equipment(2) gives page.aspx?module=6&amp;type=2&amp;item=1.
		/// </summary>
		private static string Equipment(int type)
		{
			return "page.aspx?module=6&type=" + type + "&item=1";
		}

		private static string Query(string sql)
		{
			// The second argument names the database, so the SQL runs against the equipment
			// tables.
			return Database.Query(sql, "TORVILIOEquipment");
		}

		/// <summary>The text of the form's field, as the PDF viewer shows it.</summary>
		private static string FieldValue(byte[] pdf, string field)
		{
			// ASCII maps each byte to one character, so offsets in the string match offsets in the
			// file.
			string text = Encoding.ASCII.GetString(pdf);
			int name = text.IndexOf("/T (" + field + ")", StringComparison.Ordinal);
			// The field name may be written with or without a space after /T, so both spellings
			// are tried.
			if (name < 0) name = text.IndexOf("/T(" + field + ")", StringComparison.Ordinal);
			// A /V found after the end of this field's dictionary belongs to a later field, and
			// null is returned.
			int end = text.IndexOf(">>", name, StringComparison.Ordinal);
			int value = text.IndexOf("/V", name, StringComparison.Ordinal);
			// Takes the text from after /V up to the next closing parenthesis, then trims the
			// opening one. For /V (a10002), this gives a10002.
			return value < 0 || value > end ? null : text.Substring(value + 2, text.IndexOf(')', value) - value - 2).Trim().TrimStart('(');
		}

		[Fact]
		public void SearchEquipmentFindsByTagLocationAndStaffMember()
		{
			Browser browser = new Browser().LogIn("admin", "admin");
			browser.Get(Equipment(0));
			// The a1000 search finds the a10001 and a10004 tags but not b20001.
			string tags = browser.Post("SearchButton", "SearchForTextBox", "a1000");
			Assert.Contains("a10001", tags);
			Assert.Contains("a10004", tags);
			Assert.DoesNotContain("b20001", tags);
			Assert.Contains("No equipment matches", browser.Post("SearchButton", "SearchForTextBox", "zzz"));

			// A location code in the query string limits the list to that place.
			string place = browser.Get(Equipment(0) + "&LocationCode=789-CH-012-LK-S");
			Assert.Contains("b20001", place);
			Assert.DoesNotContain("a10001", place);
			// A user ID in the query string limits the list to equipment assigned to staff member
			// 2.
			string person = browser.Get(Equipment(0) + "&UserID=2&User=Eddie+Editor");
			Assert.Contains("a10001", person);
			Assert.DoesNotContain("a10002", person);
			// Newlines are removed so one regex can span the staff dialog link and the script that
			// copies the picked ID into the hidden field.
			Assert.Matches("SearchStaffDialog.aspx\\?scriptToRun=setStaffMember'.*function setStaffMember\\(id, name\\) \\{ document.getElementById\\('[^']*UserIDHiddenValue'\\).value = id;", browser.Get(Equipment(0)).Replace("\n", ""));
			// In a Staff search the hidden ID decides: 2 finds that user's equipment, and an empty
			// value finds nothing.
			Assert.Contains("a10001", browser.Post("SearchButton", "SearchByDropDownList", "Staff", "SearchForTextBox", "Eddie Editor", "UserIDHiddenValue", "2"));
			Assert.Contains("No equipment matches", browser.Post("SearchButton", "SearchByDropDownList", "Staff", "SearchForTextBox", "Nobody", "UserIDHiddenValue", ""));

			// A lower-case manufacturer search matches the capitalised name. Since a location is
			// given, the dialog shows no any-location note.
			string dialog = browser.Get("Modules/TORVILIOEquipment/SearchEquipmentDialog.aspx?SearchBy=Manufacturer&SearchFor=dell&LocationCode=123-AB-456-CD-E");
			Assert.Contains("<a id=\"Equipment1\" href=\"#\">a10001</a></td><td>Dell</td><td>OptiPlex 760</td>", dialog);
			// Clicking a result hands its ID, tag, manufacturer and model to the opener's
			// addEquipment.
			Assert.Contains("window.opener.addEquipment(this.id.substring('Equipment'.length), this.textContent, cells[1].textContent, cells[2].textContent)", dialog);
			Assert.DoesNotContain("Any location.", dialog);
			// An unknown tag offers a link to add it in dialog mode with the tag already filled
			// in.
			Assert.Contains("page.aspx?module=6&amp;type=1&amp;media=dialog&amp;TagNumber=zz99999", browser.Get("Modules/TORVILIOEquipment/SearchEquipmentDialog.aspx?SearchBy=TagNumber&SearchFor=zz99999"));
			// A tag with markup is re-inserted after deleting any earlier copy, so the results
			// list can be checked for encoding.
			Query("DELETE FROM Equipment WHERE TagNumber = 'x<b>1'; INSERT INTO Equipment (EquipmentType, TagNumber, Manufacturer) VALUES ('MIS', 'x<b>1', 'Odd')");
			Assert.Contains("href=\"#\">x&lt;b&gt;1</a>", browser.Get("Modules/TORVILIOEquipment/SearchEquipmentDialog.aspx?SearchBy=TagNumber&SearchFor=x%3Cb"));
		}

		[Fact]
		public void EditEquipmentAddsEditsAndDeletesAndRefusesADuplicateTag()
		{
			// Clears the c30001 equipment and its transaction items first so the add below starts
			// fresh. The items go first because they are found through the equipment row.
			Query("DELETE FROM TransactionItem WHERE EquipmentID IN (SELECT EquipmentID FROM Equipment WHERE TagNumber = 'c30001');" +
				"DELETE FROM Equipment WHERE TagNumber = 'c30001'");
			Browser admin = new Browser().LogIn("admin", "admin");
			// The location box calls setLocation, and the location search page is asked to call it
			// with code, ID and name.
			Assert.Matches("onchange=\"setLocation\\(this.value\\);\".*function setLocation\\(code, locationID, name\\)", admin.Get(Equipment(1)).Replace("\n", ""));
			Assert.Contains("'123-AB-456-CD-E', 1, 'Springfield Office')", admin.Get("Modules/StaffDirectory/SearchLocationCode.aspx?Search=Springfield&scriptToRun=setLocation"));
			admin.Get(Equipment(1));
			// Posting with no button changes the type, then the category, and each reload fills
			// the next list, which is how Laptop appears.
			admin.Post(null, "EquipmentTypeDropDownList", "MIS");
			admin.Post(null, "CategoryTypeDropDownList", "Computer");
			Assert.Contains("Laptop", admin.Html);
			// The duplicate check ignores case: A10001 clashes with the seeded a10001.
			Assert.Contains("Another piece of equipment has that tag number.", admin.Post("SaveButton", "TagNumberTextBox", "A10001"));

			admin.Post("SaveButton", "SubCategoryDropDownList", "Laptop", "TagNumberTextBox", "C30001", "ManufacturerTextBox", "Acer",
				"ModelTextBox", "TravelMate", "LocationCodeHiddenValue", "123-AB-456-CD-E", "LocationNameHiddenValue", "Springfield Office",
				"RoomNumberTextBox", "12", "AssignedToUserID", "3", "AssignedToUserName", "Lena Ldap");
			string equipmentID = Query("SELECT EquipmentID FROM Equipment WHERE TagNumber = 'c30001'");
			// After saving, the page redirects to the new equipment's own edit URL.
			Assert.Equal("?module=6&type=1&item=1&EquipmentID=" + equipmentID, admin.Location.Query);
			// EquipmentList carries the location, room and assigned user saved with the item.
			Assert.Equal("Laptop\t123-AB-456-CD-E\t12\t3", Query("SELECT SubCategoryType, LocationCode, RoomNumber, UserID FROM EquipmentList WHERE EquipmentID = " + equipmentID));

			// Posting again from the redirected page updates the same row.
			admin.Post("SaveButton", "ModelTextBox", "TravelMate 2");
			Assert.Equal("TravelMate 2", Query("SELECT Model FROM Equipment WHERE EquipmentID = " + equipmentID));
			admin.Get(Equipment(1) + "&EquipmentID=" + equipmentID);
			admin.Post("DeleteButton");
			Assert.Equal("0", Query("SELECT COUNT(*) FROM Equipment WHERE EquipmentID = " + equipmentID));

			// Added in a dialog, the new item is handed to the page that opened it
			admin.Get(Equipment(1) + "&media=dialog&TagNumber=C30001");
			// In dialog mode the tag comes from the query string, so only the manufacturer is
			// posted.
			string added = admin.Post("SaveButton", "ManufacturerTextBox", "Acer");
			equipmentID = Query("SELECT EquipmentID FROM Equipment WHERE TagNumber = 'c30001'");
			// The response flags the dialog to close and carries the new ID for the page that
			// opened it.
			Assert.Matches("ShouldCloseDialogHiddenValue\"[^>]*value=\"true\"", added);
			Assert.Matches("EquipmentIDHiddenValue\"[^>]*value=\"" + equipmentID + "\"", added);
			Assert.Contains("window.opener.addEquipment(", added);
		}

		[Fact]
		public void EditCategoriesAddsRefusesADuplicateAndAsksBeforeDeletingOneInUse()
		{
			// Removes categories left by earlier runs, deleting subcategories before the
			// categories they name.
			Query("DELETE FROM SubCategory WHERE CategoryType IN ('Scanner', 'Scan & <Copy>'); DELETE FROM Category WHERE CategoryType IN ('Scanner', 'Scan & <Copy>')");
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Equipment(4));
			admin.Post("AddNewCategoryButton", "NewCategoryTextBox", "Scanner");
			Assert.Equal("MIS", Query("SELECT EquipmentType FROM Category WHERE CategoryType = 'Scanner'"));
			// Printer already exists, so adding it is refused.
			Assert.Contains("That category already exists.", admin.Post("AddNewCategoryButton", "NewCategoryTextBox", "Printer"));

			// A name only typed in the box is not listed as a category
			string asked = admin.Post(null, "Delete0", "Delete", "NewCategoryTextBox", "Phantom");
			// Deleting row 0, a category with equipment in it, asks first and leaves the category
			// in place.
			Assert.Contains("Equipment is in this category.", asked);
			Assert.DoesNotMatch("OldCategory\\d+\" value=\"Phantom\"", asked);
			Assert.Equal("1", Query("SELECT COUNT(*) FROM Category WHERE CategoryType = 'Computer'"));

			admin.Get(Equipment(5) + "&EquipmentType=MIS&Category=Scanner");
			admin.Post("AddNewSubCategoryButton", "NewSubCategoryTextBox", "Flatbed");
			// A trailing space still counts as the same subcategory, and the refused name is not
			// echoed as a row.
			string again = admin.Post("AddNewSubCategoryButton", "NewSubCategoryTextBox", "Flatbed ");
			Assert.Contains("That subcategory already exists.", again);
			Assert.DoesNotMatch("OldSubCategory\\d+\" value=\"Flatbed \"", again);
			// GetCategoryInformation returns subcategories for a type and category, or categories
			// for a type alone.
			Assert.Contains("Flatbed", new Browser().PostTo("Modules/TORVILIOEquipment/GetCategoryInformation.aspx", "Equipment", "MIS", "Category", "Scanner"));
			Assert.Contains("Scanner", new Browser().PostTo("Modules/TORVILIOEquipment/GetCategoryInformation.aspx", "Equipment", "MIS"));
			// Names with markup check that both lists are HTML-encoded.
			Query("INSERT INTO Category VALUES ('MIS', 'Scan & <Copy>'); INSERT INTO SubCategory VALUES ('MIS', 'Scanner', 'A <b>3</b>')");
			Assert.Contains("<option value=\"Scan &amp; &lt;Copy&gt;\">Scan &amp; &lt;Copy&gt;</option>", new Browser().PostTo("Modules/TORVILIOEquipment/GetCategoryInformation.aspx", "Equipment", "MIS"));
			Assert.Contains(">A &lt;b&gt;3&lt;/b&gt;</option>", new Browser().PostTo("Modules/TORVILIOEquipment/GetCategoryInformation.aspx", "Equipment", "MIS", "Category", "Scanner"));
		}

		[Fact]
		public void CategoryReportListsTheEquipmentOfACategory()
		{
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Equipment(6));
			admin.Post(null, "EquipmentTypeDropDownList", "MIS");
			// Only the Computer category's equipment is listed, so a model from another category
			// is absent.
			string computers = admin.Post("SearchButton", "CategoryTypeDropDownList", "Computer");
			Assert.Contains("OptiPlex 760", computers);
			Assert.DoesNotContain("LaserJet", computers);
		}

		[Fact]
		public void LoanEquipmentSavesPrintsAndDeletesALoanAndPastDueLoansAreListed()
		{
			// The past-due list names the seeded staff member with an overdue loan.
			Assert.Contains("Grace Groupadmin", new Browser().LogIn("admin", "admin").Get(Equipment(8)));

			Browser admin = new Browser().LogIn("admin", "admin");
			// Opening the loan form with EquipmentID=2 preloads that item, which is why the saved
			// loan holds items 2 and 3.
			Assert.Contains("<script src=\"Modules/TORVILIOEquipment/Equipment.js\"></script>", admin.Get(Equipment(2) + "&EquipmentID=2"));
			// The inline addEquipment passes a return-date cell to the shared addEquipmentRow in
			// Equipment.js.
			Assert.Contains("function addEquipment(id, tagNumber, manufacturer, model) { addEquipmentRow('<td><input type=\"text\" name=\"ReturnDate#\" /></td>'", admin.Html);
			Assert.Contains("function addEquipmentRow(cells, id, tagNumber, manufacturer, model)", new System.Net.Http.HttpClient().GetStringAsync(SiteFixture.Url + "Modules/TORVILIOEquipment/Equipment.js").Result);
			// Item 3 is posted as an added row whose fields are suffixed with its ID. The due date
			// is two weeks ahead, so this loan is not past due.
			admin.Post("SaveButton", "ToLocationTextBox", "Training Room", "ToLocationCityTextBox", "Peoria", "AssignedToUserID", "5",
				"AssignedToUserName", "Pat Phoneless", "DateDueTextBox", DateTime.Today.AddDays(14).ToString("MM/dd/yyyy"),
				"EquipmentID3", "3", "TagNumber3", "b20001", "Manufacturer3", "Steelcase", "Model3", "Series 9000", "ReturnDate3", "");
			string transactionID = Query("SELECT MAX(TransactionID) FROM EquipmentTransaction WHERE TransactionType = 'Loan'");
			Assert.Equal("Training Room\t2\nTraining Room\t3", Query("SELECT AssigneeLocationName, EquipmentID FROM CurrentTransaction WHERE TransactionID = " + transactionID + " ORDER BY EquipmentID"));
			Assert.Matches("PrintButton\"[^>]*onclick=\"return printTransaction\\(\\);\"", admin.Html);
			Assert.Contains("PrintLoanTransaction.aspx?TransactionID=' + document.getElementById('", admin.Html);
			// No server tags are left unprocessed in the page.
			Assert.DoesNotContain("<%", admin.Html);

			byte[] pdf = new System.Net.Http.HttpClient().GetByteArrayAsync(SiteFixture.Url + "Modules/TORVILIOEquipment/PrintLoanTransaction.aspx?TransactionID=" + transactionID).Result;
			// The printed PDF fills its form from the transaction: the assignee, then each item's
			// tag and manufacturer in numbered fields.
			Assert.Equal("Pat Phoneless", FieldValue(pdf, "ASSIGNEE"));
			Assert.Equal("a10002", FieldValue(pdf, "ALBEDEX#1"));
			Assert.Equal("Steelcase", FieldValue(pdf, "DESCRIPTION2"));

			admin.Get(Equipment(2) + "&TransactionID=" + transactionID);
			admin.Post("DeleteButton");
			Assert.Equal("0", Query("SELECT COUNT(*) FROM EquipmentTransaction WHERE TransactionID = " + transactionID));

			// A loan with no due date is saved with its item
			admin.Get(Equipment(2) + "&EquipmentID=4");
			// An empty due date is saved as NULL, together with the item preloaded from
			// EquipmentID=4.
			admin.Post("SaveButton", "ToLocationTextBox", "Undated Room", "DateDueTextBox", "", "ReturnDateNew", "1/5/2027");
			// The loan is found by its location name, and the IS NULL test gives 1.
			Assert.Equal("4\t1", Query("SELECT i.EquipmentID, t.DueDate IS NULL FROM EquipmentTransaction t JOIN TransactionItem i ON i.TransactionID = t.TransactionID WHERE t.AssigneeLocationName = 'Undated Room'"));
		}

		[Fact]
		public void MoveEquipmentSavesAMoveAndKeepsItOnceItsFormIsPrinted()
		{
			Browser admin = new Browser().LogIn("admin", "admin");
			// The move form offers a new row whose user ID box looks up the user's name, plus a
			// template row with # in place of an ID.
			Assert.Contains("<input type=\"text\" size=\"4\" name=\"UserIDNew\" onchange=\"setUserName(this);\" />", admin.Get(Equipment(3) + "&EquipmentID=2"));
			Assert.Contains("name=\"UserID#\" onchange=\"setUserName(this);\"", admin.Html);
			// A fresh item is inserted, and its ID names its row's fields.
			string picked = Query("INSERT INTO Equipment (EquipmentType, TagNumber, Manufacturer, Model) VALUES ('MIS', 'f60001', 'Acer', 'Aspire'); SELECT LAST_INSERT_ID();");
			// The lookup page returns the user's first, last and user names as elements.
			string user = new Browser().PostTo("Modules/StaffDirectory/GetUserInformationProcessPage.aspx", "UserID", "2");
			Assert.Contains("<firstname>Eddie</firstname><lastname>Editor</lastname><username>editor</username>", user);
			admin.Post("SaveButton", "ToLocationCodeTextBox", "789-CH-012-LK-S", "ToLocationTextBox", "Chicago Office", "ToLocationCityTextBox", "Chicago",
				"UserIDNew", "1", "UserNameNew", "Ada Admin", "DHSUserNameNew", "admin", "RoomNumberNew", "7",
				"EquipmentID" + picked, picked, "TagNumber" + picked, "f60001", "Manufacturer" + picked, "Acer", "Model" + picked, "Aspire", "UserID" + picked, "2", "UserName" + picked, "Eddie Editor", "DHSUserName" + picked, "editor", "RoomNumber" + picked, "8");
			string transactionID = Query("SELECT MAX(TransactionID) FROM EquipmentTransaction WHERE TransactionType = 'Move'");
			// The preloaded item 2 takes the new location and the new row's room 7.
			Assert.Equal("789-CH-012-LK-S\t7", Query("SELECT LocationCode, RoomNumber FROM EquipmentList WHERE EquipmentID = 2"));
			Assert.Contains("PrintMoveTransaction.aspx?TransactionID=' + document.getElementById('", admin.Html);
			Assert.DoesNotContain("<%", admin.Html);

			byte[] pdf = new System.Net.Http.HttpClient().GetByteArrayAsync(SiteFixture.Url + "Modules/TORVILIOEquipment/PrintMoveTransaction.aspx?TransactionID=" + transactionID).Result;
			Assert.Equal("a10002", FieldValue(pdf, "tag1"));
			Assert.Equal("Chicago Office", FieldValue(pdf, "transofcname"));
			// This printed field joins the user name and the full name with a space.
			Assert.Equal("editor Eddie Editor", FieldValue(pdf, "racf2"));

			admin.Get(Equipment(3) + "&TransactionID=" + transactionID);
			// Once printed, a move cannot be deleted: the page says so, and the row stays.
			admin.Post("DeleteButton");
			Assert.Contains("printed", admin.Html);
			Assert.Equal("1", Query("SELECT COUNT(*) FROM EquipmentTransaction WHERE TransactionID = " + transactionID));
		}

		[Fact]
		public void TransactionReportAndDownloadDatabaseShowTheRecords()
		{
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Equipment(7));
			// The month and year are taken from 60 days ago, where a Chicago Office transaction is
			// expected.
			DateTime added = DateTime.Today.AddDays(-60);
			string month = admin.Post("GetTransactionsButton", "LocationCodeHiddenValue", "789-CH-012-LK-S", "MonthDropDownList", added.Month.ToString(), "YearTextBox", added.Year.ToString());
			Assert.Contains("Chicago Office", month);
			// A year with no transactions gives the empty message.
			Assert.Contains("No transactions that month.", admin.Post("GetTransactionsButton", "YearTextBox", "2001"));

			// Type 9 renders the equipment records as a table with column headings.
			string download = admin.Get(Equipment(9));
			Assert.Contains("<th>TagNumber</th>", download);
			Assert.Contains("ThinkPad T400", download);
		}
	}
}
