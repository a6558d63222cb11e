/*
 * Drives the equipment module (module 6) through a logged-in Browser and checks its own database,
 * TORVILIOEquipment, through Query. Each test picks a tool page with Equipment(type), posts its
 * form, and reads the outcome back as rows, HTML or the fields of a generated PDF form. Tests that
 * add or change records either clear their rows first (tag c30001, category Scanner) or read back
 * the newest transaction by its highest ID, so they can run again on the same database.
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
		/// Type chooses the equipment tool, while the item stays 1.
		/// </summary>
		private static string Equipment(int type)
		{
			return "page.aspx?module=6&type=" + type + "&item=1";
		}

		/// <summary>
		/// Sends the SQL to the equipment database instead of the site's default database.
		/// </summary>
		private static string Query(string sql)
		{
			return Database.Query(sql, "TORVILIOEquipment");
		}

		/// <summary>The text of the form's field, as the PDF viewer shows it.</summary>
		private static string FieldValue(byte[] pdf, string field)
		{
			// ASCII decoding turns every byte into one character, so the search can run over
			// binary parts of the PDF.
			string text = Encoding.ASCII.GetString(pdf);
			// A field's name is written either as "/T (name)" or "/T(name)", so both spellings are
			// tried.
			int name = text.IndexOf("/T (" + field + ")", StringComparison.Ordinal);
			if (name < 0) name = text.IndexOf("/T(" + field + ")", StringComparison.Ordinal);
			// The field's dictionary is taken to end at the first ">>" after the name; a "/V"
			// beyond that belongs to a later object and gives null.
			int end = text.IndexOf(">>", name, StringComparison.Ordinal);
			int value = text.IndexOf("/V", name, StringComparison.Ordinal);
			// The value runs from after "/V" to the next ')' and loses spaces and its opening '(';
			// for example "/V (a10002)" gives "a10002".
			return value < 0 || value > end ? null : text.Substring(value + 2, text.IndexOf(')', value) - value - 2).Trim().TrimStart('(');
		}

		[Fact]
		public void SearchEquipmentFindsByTagLocationAndStaffMember()
		{
			Browser browser = new Browser().LogIn("admin", "admin");
			browser.Get(Equipment(0));
			// "a1000" matches part of a tag, so a10001 and a10004 are found but not b20001.
			string tags = browser.Post("SearchButton", "SearchForTextBox", "a1000");
			Assert.Contains("a10001", tags);
			Assert.Contains("a10004", tags);
			Assert.DoesNotContain("b20001", tags);
			Assert.Contains("No equipment matches", browser.Post("SearchButton", "SearchForTextBox", "zzz"));

			// LocationCode in the address limits the list to that location.
			string place = browser.Get(Equipment(0) + "&LocationCode=789-CH-012-LK-S");
			Assert.Contains("b20001", place);
			Assert.DoesNotContain("a10001", place);
			// UserID limits the list to that staff member's equipment; User is only the name
			// shown.
			string person = browser.Get(Equipment(0) + "&UserID=2&User=Eddie+Editor");
			Assert.Contains("a10001", person);
			Assert.DoesNotContain("a10002", person);

			string dialog = browser.Get("Modules/TORVILIOEquipment/SearchEquipmentDialog.aspx?SearchBy=Manufacturer&SearchFor=dell&LocationCode=123-AB-456-CD-E");
			Assert.Contains("OptiPlex 760", dialog);
			// With a location given, the dialog is expected not to offer "Any location.".
			Assert.DoesNotContain("Any location.", dialog);
		}

		[Fact]
		public void EditEquipmentAddsEditsAndDeletesAndRefusesADuplicateTag()
		{
			// Transaction items are deleted before the equipment they reference, and tag c30001 is
			// removed so the add does not meet itself as a duplicate.
			Query("DELETE FROM TransactionItem WHERE EquipmentID IN (SELECT EquipmentID FROM Equipment WHERE TagNumber = 'c30001');" +
				"DELETE FROM Equipment WHERE TagNumber = 'c30001'");
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Equipment(1));
			// Each drop-down post with no button is a postback that fills the next list, so type
			// must be chosen before category and category before subcategory.
			admin.Post(null, "EquipmentTypeDropDownList", "MIS");
			admin.Post(null, "CategoryTypeDropDownList", "Computer");
			Assert.Contains("Laptop", admin.Html);
			// A tag in other case than the seeded a10001 is expected to count as the same tag.
			Assert.Contains("Another piece of equipment has that tag number.", admin.Post("SaveButton", "TagNumberTextBox", "A10001"));

			// Location and assignee are posted as the hidden fields of the form, with the tag
			// typed in upper case.
			admin.Post("SaveButton", "SubCategoryDropDownList", "Laptop", "TagNumberTextBox", "C30001", "ManufacturerTextBox", "Acer",
				"ModelTextBox", "TravelMate", "LocationCodeHiddenValue", "123-AB-456-CD-E", "LocationNameHiddenValue", "Springfield Office",
				"RoomNumberTextBox", "12", "AssignedToUserID", "3", "AssignedToUserName", "Lena Ldap");
			// The upper-case tag is expected to be found by its lower-case form.
			string equipmentID = Query("SELECT EquipmentID FROM Equipment WHERE TagNumber = 'c30001'");
			// Saving new equipment redirects to its edit page, whose address carries the new
			// EquipmentID.
			Assert.Equal("?module=6&type=1&item=1&EquipmentID=" + equipmentID, admin.Location.Query);
			Assert.Equal("Laptop\t123-AB-456-CD-E\t12\t3", Query("SELECT SubCategoryType, LocationCode, RoomNumber, UserID FROM EquipmentList WHERE EquipmentID = " + equipmentID));

			// Posting from the edit page updates the same record instead of adding one.
			admin.Post("SaveButton", "ModelTextBox", "TravelMate 2");
			Assert.Equal("TravelMate 2", Query("SELECT Model FROM Equipment WHERE EquipmentID = " + equipmentID));
			admin.Get(Equipment(1) + "&EquipmentID=" + equipmentID);
			admin.Post("DeleteButton");
			Assert.Equal("0", Query("SELECT COUNT(*) FROM Equipment WHERE EquipmentID = " + equipmentID));
		}

		[Fact]
		public void EditCategoriesAddsRefusesADuplicateAndAsksBeforeDeletingOneInUse()
		{
			// Subcategories are removed before their category, so Scanner can be added again.
			Query("DELETE FROM SubCategory WHERE CategoryType = 'Scanner'; DELETE FROM Category WHERE CategoryType = 'Scanner'");
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Equipment(4));
			admin.Post("AddNewCategoryButton", "NewCategoryTextBox", "Scanner");
			// A new category takes the equipment type of the page, MIS.
			Assert.Equal("MIS", Query("SELECT EquipmentType FROM Category WHERE CategoryType = 'Scanner'"));
			Assert.Contains("That category already exists.", admin.Post("AddNewCategoryButton", "NewCategoryTextBox", "Printer"));

			// Row 0 is expected to be a category in use, so the site asks first and the row stays.
			Assert.Contains("Equipment is in this category.", admin.Post(null, "Delete0", "Delete"));
			Assert.Equal("1", Query("SELECT COUNT(*) FROM Category WHERE CategoryType = 'Computer'"));

			admin.Get(Equipment(5) + "&EquipmentType=MIS&Category=Scanner");
			admin.Post("AddNewSubCategoryButton", "NewSubCategoryTextBox", "Flatbed");
			Assert.Contains("That subcategory already exists.", admin.Post("AddNewSubCategoryButton", "NewSubCategoryTextBox", "Flatbed"));
			// Without login, the script returns the subcategories of a category, or the categories
			// of an equipment type when no category is posted.
			Assert.Contains("Flatbed", new Browser().PostTo("Modules/TORVILIOEquipment/GetCategoryInformation.aspx", "Equipment", "MIS", "Category", "Scanner"));
			Assert.Contains("Scanner", new Browser().PostTo("Modules/TORVILIOEquipment/GetCategoryInformation.aspx", "Equipment", "MIS"));
		}

		[Fact]
		public void CategoryReportListsTheEquipmentOfACategory()
		{
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Equipment(6));
			admin.Post(null, "EquipmentTypeDropDownList", "MIS");
			// Choosing the equipment type first refills the category list the search then posts.
			string computers = admin.Post("SearchButton", "CategoryTypeDropDownList", "Computer");
			Assert.Contains("OptiPlex 760", computers);
			Assert.DoesNotContain("LaserJet", computers);
		}

		[Fact]
		public void LoanEquipmentSavesPrintsAndDeletesALoanAndPastDueLoansAreListed()
		{
			// The past-due list of type 8 is expected to name the assignee of a seeded overdue
			// loan.
			Assert.Contains("Grace Groupadmin", new Browser().LogIn("admin", "admin").Get(Equipment(8)));

			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Equipment(2) + "&EquipmentID=2");
			// The loan is due two weeks ahead, written month first.
			admin.Post("SaveButton", "ToLocationTextBox", "Training Room", "ToLocationCityTextBox", "Peoria", "AssignedToUserID", "5",
				"AssignedToUserName", "Pat Phoneless", "DateDueTextBox", DateTime.Today.AddDays(14).ToString("MM/dd/yyyy"));
			// The newest loan is taken as the one just saved.
			string transactionID = Query("SELECT MAX(TransactionID) FROM EquipmentTransaction WHERE TransactionType = 'Loan'");
			Assert.Equal("Training Room\t2", Query("SELECT AssigneeLocationName, EquipmentID FROM CurrentTransaction WHERE TransactionID = " + transactionID));

			// The PDF is fetched by a plain HttpClient, without the admin's cookies.
			byte[] pdf = new System.Net.Http.HttpClient().GetByteArrayAsync(SiteFixture.Url + "Modules/TORVILIOEquipment/PrintLoanTransaction.aspx?TransactionID=" + transactionID).Result;
			Assert.Equal("Pat Phoneless", FieldValue(pdf, "ASSIGNEE"));
			// Equipment 2 carries tag a10002, which the form prints in its first tag field.
			Assert.Equal("a10002", FieldValue(pdf, "ALBEDEX#1"));

			admin.Get(Equipment(2) + "&TransactionID=" + transactionID);
			admin.Post("DeleteButton");
			Assert.Equal("0", Query("SELECT COUNT(*) FROM EquipmentTransaction WHERE TransactionID = " + transactionID));
		}

		[Fact]
		public void MoveEquipmentSavesAMoveAndKeepsItOnceItsFormIsPrinted()
		{
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Equipment(3) + "&EquipmentID=2");
			admin.Post("SaveButton", "ToLocationCodeTextBox", "789-CH-012-LK-S", "ToLocationTextBox", "Chicago Office", "ToLocationCityTextBox", "Chicago",
				"UserIDNew", "1", "UserNameNew", "Ada Admin", "RoomNumberNew", "7");
			string transactionID = Query("SELECT MAX(TransactionID) FROM EquipmentTransaction WHERE TransactionType = 'Move'");
			// A move also changes the equipment's current location and room.
			Assert.Equal("789-CH-012-LK-S\t7", Query("SELECT LocationCode, RoomNumber FROM EquipmentList WHERE EquipmentID = 2"));

			byte[] pdf = new System.Net.Http.HttpClient().GetByteArrayAsync(SiteFixture.Url + "Modules/TORVILIOEquipment/PrintMoveTransaction.aspx?TransactionID=" + transactionID).Result;
			Assert.Equal("a10002", FieldValue(pdf, "tag1"));
			Assert.Equal("Chicago Office", FieldValue(pdf, "transofcname"));

			// The form was printed before this delete, so the delete must be refused with a
			// message about printing and the row kept.
			admin.Get(Equipment(3) + "&TransactionID=" + transactionID);
			admin.Post("DeleteButton");
			Assert.Contains("printed", admin.Html);
			Assert.Equal("1", Query("SELECT COUNT(*) FROM EquipmentTransaction WHERE TransactionID = " + transactionID));
		}

		[Fact]
		public void TransactionReportAndDownloadDatabaseShowTheRecords()
		{
			Browser admin = new Browser().LogIn("admin", "admin");
			admin.Get(Equipment(7));
			// Seeded data is expected to hold a transaction for the chosen location in the month
			// that was 60 days ago.
			DateTime added = DateTime.Today.AddDays(-60);
			string month = admin.Post("GetTransactionsButton", "LocationCodeHiddenValue", "789-CH-012-LK-S", "MonthDropDownList", added.Month.ToString(), "YearTextBox", added.Year.ToString());
			Assert.Contains("Chicago Office", month);
			// Only the year changes; the other fields come back from the last response.
			Assert.Contains("No transactions that month.", admin.Post("GetTransactionsButton", "YearTextBox", "2001"));

			// Type 9 returns the equipment as an HTML table with column headers.
			string download = admin.Get(Equipment(9));
			Assert.Contains("<th>TagNumber</th>", download);
			Assert.Contains("ThinkPad T400", download);
		}
	}
}
