/*
 * Web user control that adds or edits one equipment record by calling stored procedures in a
 * database whose name comes from app settings. The EquipmentID query value picks the mode. When it
 * parses as an integer, the control loads the record's details and transaction history; otherwise
 * it shows the initial location and assignee fields for a new record. On every postback, OnInit
 * rebuilds the category and subcategory lists from the raw posted values, so the selections can be
 * matched before the load and click handlers run. Save sends one procedure call for both insert
 * and update, and reads back the record ID and a tag-uniqueness flag.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace LanraZo.Modules.TORVILIOEquipment
{
	/// <summary>
	///		Summary description for EditEquipment.
	/// </summary>
	public class EditEquipment : LanraZoBaseUserControl		
	{
		/// <summary>
		/// Shown only in add mode, where the initial location, room and assignee fields are sent
		/// with the save.
		/// </summary>
		protected PlaceHolder AddTransactionPlaceHolder;
		/// <summary>
		/// Code and name of the initial location; an empty code is sent to the save procedure as a
		/// database null.
		/// </summary>
		protected HtmlInputHidden LocationCodeHiddenValue;
		protected HtmlInputHidden LocationNameHiddenValue;
		protected TextBox LocationTextBox;
		protected TextBox RoomNumberTextBox;
		/// <summary>
		/// Sent as the initial assignee only when it parses as an integer, otherwise as a database
		/// null.
		/// </summary>
		protected HtmlInputHidden AssignedToUserID;
		protected TextBox AssignedToUserName;
		protected DropDownList EquipmentTypeDropDownList;
		protected DropDownList CategoryTypeDropDownList;
		protected TextBox TagNumberTextBox;
		protected TextBox SerialNumberTextBox;
		protected TextBox ManufacturerTextBox;
		protected TextBox ModelTextBox;
		protected TextBox BOANumberTextBox;
		protected DropDownList ConditionTypeDropDownList;
		protected TextBox CommentsTextBox;
		/// <summary>
		/// Set to "true" after a successful insert in dialog mode, together with
		/// EquipmentIDHiddenValue holding the new record's ID.
		/// </summary>
		protected HtmlInputHidden ShouldCloseDialogHiddenValue;
		protected HtmlInputHidden EquipmentIDHiddenValue;
		protected DropDownList SubCategoryDropDownList;		
		protected Literal SubCategoriesLiteral;

		/// <summary>
		/// Reset on every load to "true" or "false" from the Media query value.
		/// </summary>
		protected HtmlInputHidden IsDialogHiddenValue;

		protected Repeater EquipmentHistoryRepeater;
		protected Button SaveButton;
		protected Button DeleteButton;
		protected Button CancelButton;		
		protected LanraZo.Modules.Error.PageErrors PageErrors;
		protected PlaceHolder ExistingEquipmentLinksPlaceHolder;
		protected PlaceHolder MoveLoanEquipmentLinksPlaceHolder;
		/// <summary>
		/// Made visible when the save procedure reports that the tag number is already in use.
		/// </summary>
		protected PlaceHolder TagNumberNeedsToBeUniquePlaceHolder;
		private string _heading;
		/// <summary>
		/// Set by GetTransactionTypeHTML when a history row is a Loan or Move; it decides whether
		/// Delete stays visible.
		/// </summary>
		private bool _hasNonAddTransaction;

		/// <summary>
		/// Every stored procedure name is built as this database name followed by ".dbo." and the
		/// procedure name.
		/// </summary>
		private string _database = System.Configuration.ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
		public EditEquipment()
		{
			_heading = string.Empty;
			_hasNonAddTransaction = false;
		}

		
		/// <summary>
		/// Runs before posted data is applied to the controls, which is why the list rebuild below
		/// reads Request.Form directly.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			this.SaveButton.Click += new EventHandler(SaveButton_Click);
			this.DeleteButton.Click += new EventHandler(DeleteButton_Click);
			this.CancelButton.Click += new EventHandler(CancelButton_Click);

			// The category lists depend on the posted equipment type and category. Refilling them
			// here, before post data loads, lets the posted category and subcategory values find
			// matching items.
			if (this.IsPostBack)
				this.GetCategoryAndSubCategoryInformation(
					this.Request.Form[this.EquipmentTypeDropDownList.UniqueID],
					this.Request.Form[this.CategoryTypeDropDownList.UniqueID]);
		}


		/// <summary>
		/// Runs one procedure that returns two result sets: the categories for the equipment type,
		/// then the subcategories for the category. A null argument is sent as an empty string.
		/// Only the reader is closed; the shared connection from the base control is left as it is.
		/// </summary>
		private void GetCategoryAndSubCategoryInformation(
			string equipmentType,
			string categoryType)
		{
			
			SqlDataReader reader = null;
			try
			{
				SqlCommand command = this.DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _database + ".dbo.GetCategoriesAndSubCategories";
			
				command.Parameters.Clear();
				command.Parameters.Add("@EquipmentType", SqlDbType.Char,10).Value = equipmentType == null ? string.Empty : equipmentType;
				command.Parameters.Add("@CategoryType", SqlDbType.Char,30).Value = categoryType == null ? string.Empty : categoryType;

				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();
				reader = command.ExecuteReader();

				// The list is cleared first, so repeated calls replace the items instead of
				// appending to them.
				this.CategoryTypeDropDownList.Items.Clear();
				while(reader.Read())
					this.CategoryTypeDropDownList.Items.Add(new ListItem((string)reader["CategoryType"], (string)reader["CategoryType"]));

				// The second result set holds the subcategories, so this code relies on the
				// procedure's result-set order.
				reader.NextResult();
				this.SubCategoryDropDownList.Items.Clear();
				while(reader.Read())
					this.SubCategoryDropDownList.Items.Add(new ListItem((string)reader["SubCategoryType"], (string)reader["SubCategoryType"]));
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Prefills the tag number only on the first request, so a value the user typed is not
			// overwritten on postback.
			if (!IsPostBack && Request.QueryString["TagNumber"] != null)
				this.TagNumberTextBox.Text = Request.QueryString["TagNumber"];

			// Edit mode. Details are loaded only on the first request; on postback the controls
			// keep their posted values, and SaveButton_Click reloads the record itself.
			if (Utility.IsInt(Request.QueryString["EquipmentID"]))
			{
				this.Heading = "Edit Equipment";
				this.AddTransactionPlaceHolder.Visible = false;
				if (!IsPostBack)
					this.GetEquipmentInformation();
			}
			else
			{
				// Add mode: there is no record to delete or link to yet, so the
				// initial-transaction fields are shown instead.
				this.Heading = "Add Equipment";
				this.DeleteButton.Visible = false;
				this.ExistingEquipmentLinksPlaceHolder.Visible = false;
				this.AddTransactionPlaceHolder.Visible = true;
			}
			LanraZoPage.PageTitle += Heading;

			IsDialogHiddenValue.Value = (Request.QueryString["Media"] == "dialog") ? "true" : "false";

		}

		/// <summary>
		/// Fills the form from GetEquipmentDetails, which returns the detail row first and the
		/// transaction history second. The EquipmentID query value is passed through
		/// Convert.ToInt32.
		/// </summary>
		private void GetEquipmentInformation()
		{
			SqlDataReader reader = null;
			string categoryType = string.Empty;
			string subCategoryType = string.Empty;
			try
			{
				SqlCommand command = DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _database + ".dbo.GetEquipmentDetails";
				command.Parameters.Clear();
				command.Parameters.Add("@EquipmentID", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["EquipmentID"]);
				
				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();
				reader = command.ExecuteReader(CommandBehavior.Default);

				if (reader.Read())
				{
					// If the stored type is not in the list, FindByValue gives null, IndexOf gives
					// -1, and the selection is cleared.
					this.EquipmentTypeDropDownList.SelectedIndex = EquipmentTypeDropDownList.Items.IndexOf(EquipmentTypeDropDownList.Items.FindByValue((string)reader["EquipmentType"]));
					// Category and subcategory are kept in locals because their lists can only be
					// refilled after this reader is closed.
					categoryType = (string)reader["CategoryType"];
					subCategoryType = (string)reader["SubCategoryType"];
					this.TagNumberTextBox.Text = (string)reader["TagNumber"];
					this.SerialNumberTextBox.Text = (string)reader["SerialNumber"];
					this.ManufacturerTextBox.Text = (string)reader["Manufacturer"];
					this.ModelTextBox.Text = (string)reader["Model"];
					this.BOANumberTextBox.Text = (string)reader["BOANumber"];
					this.ConditionTypeDropDownList.Items.FindByValue((string)reader["ConditionType"]).Selected = true;
					this.CommentsTextBox.Text = (string)reader["Comments"];
					// The move and loan links are offered only while the record has no loan
					// transaction, that is, while LoanTransactionID is null.
					this.MoveLoanEquipmentLinksPlaceHolder.Visible = Convert.IsDBNull(reader["LoanTransactionID"]);
				}

				reader.NextResult();

				// The repeater is bound straight to the open reader, so binding must finish before
				// the finally block closes it.
				this.EquipmentHistoryRepeater.DataSource = reader;
				this.EquipmentHistoryRepeater.DataBind();
				this.EquipmentHistoryRepeater.Visible = (this.EquipmentHistoryRepeater.Items.Count != 0);
				// Relies on GetTransactionTypeHTML having run for each history row during
				// DataBind. Any Loan or Move row hides Delete.
				this.DeleteButton.Visible = !_hasNonAddTransaction;
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}

			// The refill runs after the reader is closed, because the shared connection would
			// otherwise still have an open reader. It uses the selected equipment type and the
			// stored category.
			this.GetCategoryAndSubCategoryInformation(this.EquipmentTypeDropDownList.SelectedItem.Value, categoryType);
			// A value that is missing from the refilled lists gives index -1, which leaves nothing
			// selected.
			this.CategoryTypeDropDownList.SelectedIndex = CategoryTypeDropDownList.Items.IndexOf(CategoryTypeDropDownList.Items.FindByValue(categoryType));
			this.SubCategoryDropDownList.SelectedIndex = SubCategoryDropDownList.Items.IndexOf(SubCategoryDropDownList.Items.FindByValue(subCategoryType));
		}

		/// <summary>
		/// Locks the text fields and the condition and equipment-type lists, and hides all three
		/// buttons. The category, subcategory, location and assignee fields are left unchanged.
		/// </summary>
		private void MakeReadOnly()
		{
			this.TagNumberTextBox.ReadOnly = true;
			this.SerialNumberTextBox.ReadOnly = true;
			this.ManufacturerTextBox.ReadOnly = true;
			this.ModelTextBox.ReadOnly = true;
			this.BOANumberTextBox.ReadOnly = true;
			this.CommentsTextBox.ReadOnly = true;

			Utility.MakeDropDownListReadOnly(this.ConditionTypeDropDownList);
			Utility.MakeDropDownListReadOnly(this.EquipmentTypeDropDownList);
			
			this.SaveButton.Visible = false;
			this.DeleteButton.Visible = false;
			this.CancelButton.Visible = false;
		}

		
		#region Button events
		private void SaveButton_Click(object sender, EventArgs e)
		{
			// On validation failure, errors are collected for display and nothing is sent to the
			// database.
			Page.Validate();
			if (! Page.IsValid)
			{
				PageErrors.FillErrors();
				return;
			}

			SqlCommand command = this.DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.SaveEquipment";
			command.Parameters.Clear();

			bool isInsert = ! Utility.IsInt(Request.QueryString["EquipmentID"]);

			// Sent as null on insert and read back after execution to obtain the new record's ID.
			SqlParameter equipmentIDParameter = command.Parameters.Add("@EquipmentID", SqlDbType.Int);
			equipmentIDParameter.Value = isInsert ? Convert.DBNull : (object)Convert.ToInt32(Request.QueryString["EquipmentID"]);
			equipmentIDParameter.Direction = ParameterDirection.InputOutput;
			
			// Output-only flag that the procedure sets to report whether the tag number is unique.
			SqlParameter tagNumberIsUniqueParameter = command.Parameters.Add("@TagNumberIsUnique", SqlDbType.Bit);
			tagNumberIsUniqueParameter.Direction = ParameterDirection.Output;

			command.Parameters.Add("@EquipmentType", SqlDbType.Char, 50).Value = EquipmentTypeDropDownList.SelectedItem == null ? string.Empty : EquipmentTypeDropDownList.SelectedItem.Value;
			command.Parameters.Add("@CategoryType", SqlDbType.Char,30).Value = CategoryTypeDropDownList.SelectedItem == null ? string.Empty : CategoryTypeDropDownList.SelectedItem.Value;
			command.Parameters.Add("@SubCategoryType", SqlDbType.Char,30).Value = SubCategoryDropDownList.SelectedItem == null ? string.Empty : SubCategoryDropDownList.SelectedItem.Value;
			// Tag, serial and BOA numbers are trimmed and lowercased, for example " AB12 " becomes
			// "ab12". Manufacturer, model and comments are only trimmed.
			command.Parameters.Add("@TagNumber", SqlDbType.Char,50).Value = TagNumberTextBox.Text.Trim().ToLower();
			command.Parameters.Add("@SerialNumber", SqlDbType.Char,50).Value = SerialNumberTextBox.Text.Trim().ToLower();
			command.Parameters.Add("@Manufacturer", SqlDbType.Char,50).Value = ManufacturerTextBox.Text.Trim();
			command.Parameters.Add("@Model", SqlDbType.Char,50).Value = ModelTextBox.Text.Trim();
			command.Parameters.Add("@BOANumber", SqlDbType.Char,50).Value = BOANumberTextBox.Text.Trim().ToLower();
			command.Parameters.Add("@ConditionType", SqlDbType.Char,50).Value = ConditionTypeDropDownList.SelectedItem.Value;
			command.Parameters.Add("@Comments", SqlDbType.Text).Value = CommentsTextBox.Text.Trim();
			command.Parameters.Add("@UserID", SqlDbType.Int).Value = LanraZoUser.UserID;
			
			// The initial-location and assignee values are sent on every save, updates included. A
			// blank location code or room number becomes a database null, while the name fields
			// are sent as trimmed text even when empty.
			command.Parameters.Add("@InitialLocationCode", SqlDbType.Char,15).Value = LocationCodeHiddenValue.Value == string.Empty ? Convert.DBNull : LocationCodeHiddenValue.Value;
			command.Parameters.Add("@InitialLocationName", SqlDbType.Char, 50).Value = LocationNameHiddenValue.Value.Trim();
			command.Parameters.Add("@InitialAssigneeUserID", SqlDbType.Int).Value = Utility.IsInt(this.AssignedToUserID.Value) ? (object)Convert.ToInt32(AssignedToUserID.Value) : Convert.DBNull;
			command.Parameters.Add("@InitialAssigneeName", SqlDbType.Char, 100).Value = AssignedToUserName.Text.Trim();
			command.Parameters.Add("@InitialRoomNumber", SqlDbType.Char,20).Value = RoomNumberTextBox.Text.Trim() == string.Empty ? Convert.DBNull : RoomNumberTextBox.Text.Trim();

			if (this.DatabaseConnection.State == ConnectionState.Closed)
				this.DatabaseConnection.Open();
			
			command.ExecuteNonQuery();

			// In dialog mode, an insert leaves the page in place and hands the new ID to the
			// client through hidden fields. Outside dialog mode, an insert with a returned ID
			// redirects to the edit page, and Response.Redirect ends the response before the
			// reload below.
			if ((bool)tagNumberIsUniqueParameter.Value)
			{
				if (Request.QueryString["Media"] == "dialog" && isInsert)
				{
					this.ShouldCloseDialogHiddenValue.Value = "true";
					this.EquipmentIDHiddenValue.Value = Convert.ToString(equipmentIDParameter.Value);
				}
				else if (isInsert && ! Convert.IsDBNull(equipmentIDParameter.Value))
					Response.Redirect(LanraZoPage.GetUrl("TORVILIOEquipment", "EditEquipment", false) + "&EquipmentID=" + equipmentIDParameter.Value);
				
				// Reloads from the database so the form shows the stored values, such as the
				// lowercased tag number.
				GetEquipmentInformation();
			}
			else
				TagNumberNeedsToBeUniquePlaceHolder.Visible = true;
		}

		/// <summary>
		/// Deletes the record named by the EquipmentID query value, then returns to the search
		/// page. The button is visible only in edit mode with no loan or move history.
		/// </summary>
		private void DeleteButton_Click(object sender, EventArgs e)
		{
			SqlCommand command = this.DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.DeleteEquipment"; 
			command.Parameters.Add("@EquipmentID", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["EquipmentID"]);

			if (this.DatabaseConnection.State == ConnectionState.Closed)
				this.DatabaseConnection.Open();
			
			command.ExecuteNonQuery();
			Response.Redirect(LanraZoPage.GetUrl("TORVILIOEquipment", "SearchEquipment", false));
		}

		/// <summary>
		/// Leaves for the search page without validating or saving anything.
		/// </summary>
		private void CancelButton_Click(object sender, EventArgs e)
		{
			Response.Redirect(LanraZoPage.GetUrl("TORVILIOEquipment", "SearchEquipment", false));
		}
		#endregion

		#region Property methods
		/// <summary>
		/// Set in OnLoad and appended to the page title.
		/// </summary>
		protected string Heading
		{
			get{return _heading;}
			set{_heading = value;}
		}
		#endregion

		#region Helper methods
		/// <summary>
		/// Expects a data-bound row that is an IDataRecord and throws for any other input. "Add"
		/// rows return plain text. Loan and Move rows return a link to their transaction page,
		/// carrying the TransactionID, and also set _hasNonAddTransaction. Any other type throws.
		/// </summary>
		protected string GetTransactionTypeHTML(object data)
		{
			IDataRecord record = data as IDataRecord;
			if (record == null)
				throw new ApplicationException("Unable to convert parameter data into a IDataRecord");

			switch((string)record["TransactionType"])
			{
				case "Add":
					return "Add";

				case "Loan":
					_hasNonAddTransaction = true;
					// "&amp;" is the HTML-escaped ampersand that joins TransactionID to the URL
					// inside the href attribute.
					return "<a href=\"" + LanraZoPage.GetUrl("TORVILIOEquipment", "LoanEquipment") + "&amp;TransactionID=" + record["TransactionID"] + "\">Loan</a>";

				case "Move":
					_hasNonAddTransaction = true;
					return "<a href=\"" + LanraZoPage.GetUrl("TORVILIOEquipment", "MoveEquipment") + "&amp;TransactionID=" + record["TransactionID"] + "\">Move</a>";

				default:
					throw new ApplicationException((string)record["TransactionType"] + " is not a valid transaction type");
			}
		}

		/// <summary>
		/// Returns an empty string when there is no transaction date. Otherwise it returns the date
		/// in short-date form, followed by " - " and the return date when ReturnDate is not null.
		/// </summary>
		protected string GetTransactionDateHTML(object data)
		{
			IDataRecord record = data as IDataRecord;
			if (record == null)
				throw new ApplicationException("Unable to convert parameter data into a IDataRecord");

			return record["TransactionDate"] == DBNull.Value
				? String.Empty
				: Convert.ToDateTime(record["TransactionDate"]).ToShortDateString() +
					(Convert.IsDBNull(record["ReturnDate"]) ? string.Empty : (" - " + Convert.ToDateTime(record["ReturnDate"]).ToShortDateString()));
		}

		#endregion

		// This class is not used
		private class Category
		{
			private string _name;
			private IList _subCategories;

			public Category(string name)
			{
				_name = name;
				_subCategories = new ArrayList();
			}

			public void AddSubCategory(string subCategory)
			{_subCategories.Add(subCategory);}
		
			#region Properties
			public string Name
			{get{return _name;}}

			public IList SubCategories
			{get{return _subCategories;}}
			#endregion
		}
	}
}
