/*
 * Runs a form for creating, viewing, editing and deleting an equipment loan transaction. On the
 * first request it fills the form from a stored transaction when the query string has a
 * TransactionID, or else from one piece of equipment when it has an EquipmentID. On postback it
 * rebuilds the loan's item list from the posted form fields. The list in _transactionItems is
 * bound to the repeater on every load. SaveButton_Click sends the list and the form fields to a
 * stored procedure and writes the returned transaction ID into a hidden field. A non-empty print
 * date locks most inputs, and Delete and Cancel both redirect to the equipment search page.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using LanraZo.WebServices.GetUserInformation;

namespace LanraZo.Modules.TORVILIOEquipment
{
	/// <summary>
	/// DatabaseConnection and LanraZoUser are not declared here and come from
	/// LanraZoBaseUserControl; every database method below shares that one connection.
	/// </summary>
	public class LoanEquipment : LanraZoBaseUserControl
	{
		protected System.Web.UI.WebControls.TextBox DateTextBox;
		protected System.Web.UI.WebControls.TextBox FromLocationCodeTextBox;
		protected System.Web.UI.WebControls.TextBox FromLocationTextBox;
		protected System.Web.UI.WebControls.TextBox FromLocationAddressTextBox;
		protected System.Web.UI.WebControls.TextBox FromLocationBuildingFloorTextBox;
		protected System.Web.UI.WebControls.TextBox FromLocationCityTextBox;
		protected System.Web.UI.HtmlControls.HtmlInputHidden FromPropertyControlCoordinatorUserIDHiddenValue;
		protected System.Web.UI.WebControls.TextBox FromPropertyControlCoordinatorNameTextBox;
		protected System.Web.UI.WebControls.TextBox FromPropertyControlCoordinatorPhoneTextBox;
		protected System.Web.UI.WebControls.TextBox FromPropertyControlCoordinatorPagerTextBox;
		protected System.Web.UI.WebControls.TextBox FromPropertyControlCoordinatorCellTextBox;
		protected System.Web.UI.WebControls.TextBox ToLocationCodeTextBox;
		protected System.Web.UI.WebControls.TextBox ToLocationTextBox;
		protected System.Web.UI.WebControls.TextBox ToLocationAddressTextBox;
		protected System.Web.UI.WebControls.TextBox ToLocationBuildingFloorTextBox;
		protected System.Web.UI.WebControls.TextBox ToLocationCityTextBox;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ToPropertyControlCoordinatorUserIDHiddenValue;
		protected System.Web.UI.WebControls.TextBox ToPropertyControlCoordinatorNameTextBox;
		protected System.Web.UI.WebControls.TextBox ToPropertyControlCoordinatorPhoneTextBox;
		protected System.Web.UI.WebControls.TextBox ToPropertyControlCoordinatorPagerTextBox;
		protected System.Web.UI.WebControls.TextBox ToPropertyControlCoordinatorCellTextBox;
		/// <summary>
		/// Holds the assignee's user ID as text; an empty value is sent to the save procedure as
		/// DBNull rather than parsed.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden AssignedToUserID;
		protected System.Web.UI.WebControls.TextBox AssignedToUserName;
		protected System.Web.UI.WebControls.TextBox DateDueTextBox;
		protected System.Web.UI.WebControls.TextBox CommentsTextBox;
		protected System.Web.UI.WebControls.Repeater EquipmentToLoanRepeater;
		/// <summary>
		/// Empty until a transaction is loaded or saved. While empty, OnLoad hides Print and
		/// Delete, and Save passes DBNull as the transaction ID. The value survives postbacks,
		/// which is how Save and Delete know which transaction they act on.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden TransactionIDHiddenValue;
		/// <summary>
		/// A non-empty value, set only from a stored transaction's PrintDate, makes OnLoad lock the
		/// form on each request.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden PrintDateHiddenValue;
		protected System.Web.UI.WebControls.Button SaveButton;
		protected System.Web.UI.WebControls.Button PrintButton;
		protected System.Web.UI.WebControls.Button DeleteButton;
		protected System.Web.UI.WebControls.Button CancelButton;
		/// <summary>
		/// Shown only on the first request, and only when an EquipmentID was passed in the query
		/// string.
		/// </summary>
		protected System.Web.UI.WebControls.PlaceHolder UseEquipmentInQueryStringPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder AddEquipmentToLoanTransactionPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder FromLocationLookupButtonPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder ToLocationLookupButtonPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder AssignedToUserNameLookupButtonPlaceHolder;
		protected System.Web.UI.WebControls.TextBox EnteredByTextBox;

		/// <summary>
		/// TransactionItem objects for the loan. Instance fields do not outlive a request, so this
		/// list is rebuilt on every load, either from the database or from posted fields.
		/// </summary>
		private IList _transactionItems;
		/// <summary>
		/// These three values are set only by LoadEquipmentInformation and are exposed through the
		/// protected properties below; they stay empty otherwise.
		/// </summary>
		private string _model;
		private string _tagNumber;
		private string _manufacturer;
		/// <summary>
		/// Prefixed to every stored procedure name as database.dbo.procedure. If the appSettings
		/// key is missing, the null concatenates as an empty string, giving names such as
		/// ".dbo.SaveLoanTransaction".
		/// </summary>
		private string _database = System.Configuration.ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];

		public LoanEquipment()
		{
			_transactionItems = new ArrayList();
			_model = string.Empty;
			_manufacturer = string.Empty;
			_tagNumber = string.Empty;
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			base.OnInit(e);
			this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
			this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
			this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			// This is set on every request. For a stored transaction, LoadTransactionInformation
			// later replaces it with the name of the user who entered that transaction.
			this.EnteredByTextBox.Text = this.LanraZoUser.FirstName + " " + this.LanraZoUser.LastName;

		}
		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Evaluated before any loading, so it depends only on whether the query key is
			// present, not on whether it parses as an int.
			UseEquipmentInQueryStringPlaceHolder.Visible = (!base.IsPostBack && Request.QueryString["EquipmentID"] != null);

			// Order matters here. A postback always takes its items from the form. A first request
			// prefers TransactionID over EquipmentID when both are present.
			if (base.IsPostBack)
				GetTransactionItems();
			else if (Utility.IsInt(Request.QueryString["TransactionID"]))
			{
				LoadTransactionInformation();
				// Set after the load, so a TransactionID that throws during loading is never
				// recorded.
				TransactionIDHiddenValue.Value = Request.QueryString["TransactionID"];
			}
			else if (Utility.IsInt(Request.QueryString["EquipmentID"]))
				LoadEquipmentInformation();

			// Runs after loading, so a print date read from the database takes effect on the same
			// request.
			if (PrintDateHiddenValue.Value != string.Empty)
			{
				DateTextBox.ReadOnly = true;
				FromLocationTextBox.ReadOnly = true;
				ToLocationTextBox.ReadOnly = true;
				AssignedToUserName.ReadOnly = true;
				DateDueTextBox.ReadOnly = true;
				CommentsTextBox.ReadOnly = true;
				FromLocationLookupButtonPlaceHolder.Visible = false;
				ToLocationLookupButtonPlaceHolder.Visible = false;
				AssignedToUserNameLookupButtonPlaceHolder.Visible = false;
				AddEquipmentToLoanTransactionPlaceHolder.Visible = false;
			}

			// Rebinding on every request is needed because the item list is rebuilt on every
			// request.
			EquipmentToLoanRepeater.DataSource = this._transactionItems;
			EquipmentToLoanRepeater.DataBind();
			// An existing transaction's date is kept. Today's date is used only when nothing was
			// loaded, including when the TransactionID matched no row.
			if (!base.IsPostBack && DateTextBox.Text == string.Empty)
				DateTextBox.Text = System.DateTime.Now.ToShortDateString();

			if (TransactionIDHiddenValue.Value == string.Empty)
			{
				PrintButton.Visible = false;
				DeleteButton.Visible = false;
			}
		}

		/// <summary>
		/// Calls GetEquipmentInformationForTransaction, which returns everything through output
		/// parameters. The equipment's current assignee location becomes the loan's From location.
		/// Convert.ToString turns a DBNull manufacturer, model or tag into an empty string.
		/// </summary>
		private void LoadEquipmentInformation()
		{
			System.Data.SqlClient.SqlCommand c = this.DatabaseConnection.CreateCommand();
			c.CommandType = System.Data.CommandType.StoredProcedure;
			c.CommandText = _database + ".dbo.GetEquipmentInformationForTransaction";
			c.Parameters.Clear();
			// OnLoad calls this method only after Utility.IsInt accepted the query value.
			c.Parameters.Add("@EquipmentID", System.Data.SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["EquipmentID"]);
			SqlParameter param = c.Parameters.Add("@Manufacturer", SqlDbType.VarChar, 50);
			param.Direction = ParameterDirection.Output;
			SqlParameter param2 = c.Parameters.Add("@Model", SqlDbType.VarChar, 50);
			param2.Direction = ParameterDirection.Output;
			SqlParameter param3 = c.Parameters.Add("@TagNumber", SqlDbType.VarChar, 50);
			param3.Direction = ParameterDirection.Output;
			SqlParameter param4 = c.Parameters.Add("@AssigneeLocationCode", SqlDbType.VarChar, 50);
			param4.Direction = ParameterDirection.Output;
			SqlParameter param5 = c.Parameters.Add("@AssigneeLocation", SqlDbType.VarChar, 100);
			param5.Direction = ParameterDirection.Output;
			SqlParameter param6 = c.Parameters.Add("@AssigneeLocationStreetAddress", SqlDbType.VarChar, 50);
			param6.Direction = ParameterDirection.Output;
			SqlParameter param7 = c.Parameters.Add("@AssigneeLocationBuildingFloor", SqlDbType.VarChar, 50);
			param7.Direction = ParameterDirection.Output;
			SqlParameter param8 = c.Parameters.Add("@AssigneeLocationCity", SqlDbType.VarChar, 50);
			param8.Direction = ParameterDirection.Output;
			SqlParameter param9 = c.Parameters.Add("@PropertyControlCoordinatorID", SqlDbType.Int);
			param9.Direction = ParameterDirection.Output;
			// Opened only when closed, because the same connection may already be open from
			// another command on this control.
			if (this.DatabaseConnection.State == ConnectionState.Closed)
				this.DatabaseConnection.Open();
			c.ExecuteNonQuery();

			this.Manufacturer = Convert.ToString(param.Value);
			this.Model = Convert.ToString(param2.Value);
			this.TagNumber = Convert.ToString(param3.Value);
			this.FromLocationCodeTextBox.Text = Convert.IsDBNull(param4.Value) ? string.Empty : Convert.ToString(param4.Value);
			this.FromLocationTextBox.Text = Convert.IsDBNull(param5.Value) ? string.Empty : Convert.ToString(param5.Value);
			this.FromLocationAddressTextBox.Text = Convert.IsDBNull(param6.Value) ? string.Empty : Convert.ToString(param6.Value);
			this.FromLocationBuildingFloorTextBox.Text = Convert.IsDBNull(param7.Value) ? string.Empty : Convert.ToString(param7.Value);
			this.FromLocationCityTextBox.Text = Convert.IsDBNull(param8.Value) ? string.Empty : Convert.ToString(param8.Value);
			// Once the equipment has a known location name, the From location can no longer be
			// edited or looked up.
			if (!Convert.IsDBNull(param5.Value))
			{
				this.FromLocationTextBox.ReadOnly = true;
				this.FromLocationLookupButtonPlaceHolder.Visible = false;
			}
			// The coordinator's ID comes from the database, but the name and phone numbers come
			// from the GetUserInformation web service.
			if (!Convert.IsDBNull(param9.Value))
			{
				GetUserInformation infocall = new GetUserInformation();
				WebServices.GetUserInformation.User u = infocall.GetInformation(Convert.ToInt32(param9.Value));
				FromPropertyControlCoordinatorUserIDHiddenValue.Value = u.UserID.ToString();
				FromPropertyControlCoordinatorNameTextBox.Text = u.FirstName + " " + u.LastName;

				// The first number of each type wins, because a textbox is filled only while it is
				// empty. For example, voice numbers A then B leave A in the phone box. Types are
				// compared in lower case, and other types are ignored.
				foreach (PhoneNumber pn in u.PhoneNumbers)
					if (pn.PhoneType.ToLower() == "voice")
						FromPropertyControlCoordinatorPhoneTextBox.Text = FromPropertyControlCoordinatorPhoneTextBox.Text == string.Empty ? Utility.GetPhone(pn.Phone) : FromPropertyControlCoordinatorPhoneTextBox.Text;
					else if (pn.PhoneType.ToLower() == "pager")
						FromPropertyControlCoordinatorPagerTextBox.Text = FromPropertyControlCoordinatorPagerTextBox.Text == string.Empty ? Utility.GetPhone(pn.Phone) : FromPropertyControlCoordinatorPagerTextBox.Text;
					else if (pn.PhoneType.ToLower() == "cell")
						FromPropertyControlCoordinatorCellTextBox.Text = FromPropertyControlCoordinatorCellTextBox.Text == string.Empty ? Utility.GetPhone(pn.Phone) : FromPropertyControlCoordinatorCellTextBox.Text;
			}
		}

		/// <summary>
		/// Reads two result sets from GetTransactionInformation: the first is the transaction
		/// header, and the second has one row per loaned item.
		/// </summary>
		private void LoadTransactionInformation()
		{
			SqlDataReader reader = null;
				
			try
			{
				System.Data.SqlClient.SqlCommand c = this.DatabaseConnection.CreateCommand();
				c.CommandType = System.Data.CommandType.StoredProcedure;
				c.CommandText = _database + ".dbo.GetTransactionInformation";
				c.Parameters.Clear();
				c.Parameters.Add("@TransactionID", System.Data.SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["TransactionID"]);
				if (this.DatabaseConnection.State == ConnectionState.Closed)
					this.DatabaseConnection.Open();
				reader = c.ExecuteReader();

				// If there is no header row, the fields keep their defaults. The empty DateTextBox
				// is then filled with today in OnLoad, and the item result set is still read.
				if (reader.Read())
				{
					this.DateTextBox.Text = Convert.ToDateTime(reader["TransactionDate"]).ToShortDateString();
					this.EnteredByTextBox.Text = Convert.ToString(reader["FirstName"]) + " " + Convert.ToString(reader["LastName"]);

					this.FromLocationCodeTextBox.Text = Convert.IsDBNull(reader["OriginatingLocationCode"]) ? string.Empty : Convert.ToString(reader["OriginatingLocationCode"]);
					this.FromLocationTextBox.Text = Convert.ToString(reader["OriginatingLocationName"]);
					this.FromLocationAddressTextBox.Text = Convert.ToString(reader["OriginatingLocationStreetAddress"]);
					this.FromLocationBuildingFloorTextBox.Text = Convert.ToString(reader["OriginatingLocationBuildingFloor"]);
					this.FromLocationCityTextBox.Text = Convert.ToString(reader["OriginatingLocationCity"]);
					this.FromPropertyControlCoordinatorUserIDHiddenValue.Value = Convert.IsDBNull(reader["OriginatingPropertyControlCoordinatorUserID"]) ? string.Empty : Convert.ToString(reader["OriginatingPropertyControlCoordinatorUserID"]);
					this.FromPropertyControlCoordinatorNameTextBox.Text = Convert.ToString(reader["OriginatingPropertyControlCoordinatorName"]);
					// Stored phone numbers are passed through Utility.GetPhone for display. Save
					// strips them back to digits.
					this.FromPropertyControlCoordinatorPhoneTextBox.Text = Utility.GetPhone(Convert.ToString(reader["OriginatingPropertyControlCoordinatorPhone"]));
					this.FromPropertyControlCoordinatorPagerTextBox.Text = Utility.GetPhone(Convert.ToString(reader["OriginatingPropertyControlCoordinatorPager"]));
					this.FromPropertyControlCoordinatorCellTextBox.Text = Utility.GetPhone(Convert.ToString(reader["OriginatingPropertyControlCoordinatorCell"]));

					this.ToLocationCodeTextBox.Text = Convert.IsDBNull(reader["AssigneeLocationCode"]) ? string.Empty : Convert.ToString(reader["AssigneeLocationCode"]);
					this.ToLocationTextBox.Text = Convert.ToString(reader["AssigneeLocationName"]);
					this.ToLocationAddressTextBox.Text = Convert.ToString(reader["AssigneeLocationStreetAddress"]);
					this.ToLocationBuildingFloorTextBox.Text = Convert.ToString(reader["AssigneeLocationBuildingFloor"]);
					this.ToLocationCityTextBox.Text = Convert.ToString(reader["AssigneeLocationCity"]);
					this.ToPropertyControlCoordinatorUserIDHiddenValue.Value = Convert.IsDBNull(reader["AssigneePropertyControlCoordinatorUserID"]) ? string.Empty : Convert.ToString(reader["AssigneePropertyControlCoordinatorUserID"]);
					this.ToPropertyControlCoordinatorNameTextBox.Text = Convert.ToString(reader["AssigneePropertyControlCoordinatorName"]);
					this.ToPropertyControlCoordinatorPhoneTextBox.Text = Utility.GetPhone(Convert.ToString(reader["AssigneePropertyControlCoordinatorPhone"]));
					this.ToPropertyControlCoordinatorPagerTextBox.Text = Utility.GetPhone(Convert.ToString(reader["AssigneePropertyControlCoordinatorPager"]));
					this.ToPropertyControlCoordinatorCellTextBox.Text = Utility.GetPhone(Convert.ToString(reader["AssigneePropertyControlCoordinatorCell"]));

					this.DateDueTextBox.Text = Convert.IsDBNull(reader["DueDate"]) ? string.Empty : Convert.ToDateTime(reader["DueDate"]).ToShortDateString();
					this.CommentsTextBox.Text = Convert.ToString(reader["Comments"]);
					this.PrintDateHiddenValue.Value = Convert.IsDBNull(reader["PrintDate"]) ? string.Empty : Convert.ToDateTime(reader["PrintDate"]).ToShortDateString();
				}

				// Moves to the item rows. The assignee user is repeated on each row but is read
				// only from the first one.
				reader.NextResult();

				// Despite its name, this becomes true once the first row has been consumed, and
				// from then on the assignee fields are no longer overwritten.
				bool firstOne = false;
				while (reader.Read())
				{
					if (!firstOne)
					{
						this.AssignedToUserID.Value = Convert.IsDBNull(reader["AssigneeUserID"]) ? string.Empty : Convert.ToString(reader["AssigneeUserID"]);
						this.AssignedToUserName.Text = Convert.ToString(reader["AssigneeName"]);
						firstOne = true;
					}
					// An empty tag is shown as "no tag". A null return date becomes an empty
					// string, which is the same form that Save escapes and sends back.
					this._transactionItems.Add(new TransactionItem(Convert.ToInt32(reader["EquipmentID"]), Convert.ToString(reader["TagNumber"]) == string.Empty ? "no tag" : Convert.ToString(reader["TagNumber"]), Convert.ToString(reader["Manufacturer"]), Convert.ToString(reader["Model"]), Convert.IsDBNull(reader["ReturnDate"]) ? string.Empty : Convert.ToDateTime(reader["ReturnDate"]).ToShortDateString()));
				}
			}
			finally
			{
				// The reader is closed even when a read or conversion throws. Otherwise the shared
				// connection would stay busy and later commands on it would fail.
				if (reader != null)
					reader.Close();
			}
		}

		/// <summary>
		/// Each repeater row posts fields that share a suffix, such as EquipmentID3, TagNumber3 and
		/// Delete3. For example, with EquipmentID0, EquipmentID1 and Delete1 posted, only item 0 is
		/// kept. A row whose Delete field is present is dropped, and this is how items leave the
		/// list.
		/// </summary>
		private void GetTransactionItems()
		{
			foreach (string i in Request.Form.AllKeys)
				if (i.StartsWith("EquipmentID") && Utility.IsInt(Request[i]))
				{
					// The suffix is everything after "EquipmentID", so "EquipmentID12" gives "12"
					// and the matching fields are read with that same suffix.
					string iteration = i.Substring("EquipmentID".Length);
					if (Request.Form["Delete" + iteration] == null)
					{
						TransactionItem t = new TransactionItem(Convert.ToInt32(Request.Form["EquipmentID" + iteration]), Request.Form["TagNumber" + iteration], Request.Form["Manufacturer" + iteration], Request.Form["Model" + iteration], Request.Form["ReturnDate" + iteration]);
						// Contains uses TransactionItem.Equals, which compares EquipmentID only,
						// so a piece of equipment posted twice is kept once.
						if (!_transactionItems.Contains(t))
							_transactionItems.Add(t);
					}
				}
		}

		/// <summary>
		/// Saves the header fields and all items in one stored procedure call. With no items, it
		/// returns without saving or showing any message.
		/// </summary>
		private void SaveButton_Click(object sender, EventArgs e)
		{
			if (_transactionItems.Count == 0)
				return;

			System.Data.SqlClient.SqlCommand c = this.DatabaseConnection.CreateCommand();
			c.CommandType = System.Data.CommandType.StoredProcedure;
			c.CommandText = _database + ".dbo.SaveLoanTransaction";
			c.Parameters.Clear();

			StringBuilder sb = new StringBuilder();
			sb.Append("<root>");

			// Builds the item list as one XML string, for example <root><transactionitem
			// equipmentid="5" returndate="" /></root>. Only the return date is escaped, because
			// the ID is an int.
			foreach(TransactionItem t in _transactionItems)
				sb.Append("<transactionitem equipmentid=\"" + t.EquipmentID + "\" returndate=\"" + System.Security.SecurityElement.Escape(t.ReturnDate) + "\" />");

			sb.Append("</root>");
			
			// InputOutput sends DBNull for a new transaction or the existing ID otherwise, and
			// reads the resulting ID back after execution.
			SqlParameter parameter = c.Parameters.Add("@TransactionID", System.Data.SqlDbType.Int);
			parameter.Direction = System.Data.ParameterDirection.InputOutput;
			parameter.Value = TransactionIDHiddenValue.Value == string.Empty ? System.DBNull.Value : (object)Convert.ToInt32(TransactionIDHiddenValue.Value);
			c.Parameters.Add("@TransactionUserID", System.Data.SqlDbType.Int).Value = this.LanraZoUser.UserID;
			// Convert.ToDateTime uses the current culture, and text it cannot parse throws a
			// FormatException before anything is saved.
			c.Parameters.Add("@TransactionDate", System.Data.SqlDbType.DateTime).Value = Convert.ToDateTime(this.DateTextBox.Text);

			// The empty check is made on the untrimmed text, so a code of only spaces is sent as
			// an empty string, not DBNull.
			c.Parameters.Add("@OriginatingLocationCode", System.Data.SqlDbType.VarChar, 50).Value = this.FromLocationCodeTextBox.Text == string.Empty ? System.DBNull.Value : (object)this.FromLocationCodeTextBox.Text.Trim();
			c.Parameters.Add("@OriginatingLocationName", System.Data.SqlDbType.VarChar, 50).Value = this.FromLocationTextBox.Text.Trim();
			c.Parameters.Add("@OriginatingLocationStreetAddress", System.Data.SqlDbType.VarChar, 50).Value = this.FromLocationAddressTextBox.Text.Trim();
			c.Parameters.Add("@OriginatingLocationBuildingFloor", System.Data.SqlDbType.VarChar, 50).Value = this.FromLocationBuildingFloorTextBox.Text.Trim();
			c.Parameters.Add("@OriginatingLocationCity", System.Data.SqlDbType.VarChar, 50).Value = this.FromLocationCityTextBox.Text.Trim();
			c.Parameters.Add("@OriginatingPropertyControlCoordinatorUserID", System.Data.SqlDbType.Int).Value = FromPropertyControlCoordinatorUserIDHiddenValue.Value == string.Empty ? System.DBNull.Value : (object)Convert.ToInt32(FromPropertyControlCoordinatorUserIDHiddenValue.Value);
			c.Parameters.Add("@OriginatingPropertyControlCoordinatorName", System.Data.SqlDbType.VarChar, 100).Value = this.FromPropertyControlCoordinatorNameTextBox.Text.Trim();
			// Every non-digit is removed so the number fits VarChar(10); for example, "(555)
			// 123-4567" becomes "5551234567".
			c.Parameters.Add("@OriginatingPropertyControlCoordinatorPhone", System.Data.SqlDbType.VarChar, 10).Value = Regex.Replace(this.FromPropertyControlCoordinatorPhoneTextBox.Text, @"\D", string.Empty, RegexOptions.Compiled);
			c.Parameters.Add("@OriginatingPropertyControlCoordinatorPager", System.Data.SqlDbType.VarChar, 10).Value = Regex.Replace(this.FromPropertyControlCoordinatorPagerTextBox.Text, @"\D", string.Empty, RegexOptions.Compiled);
			c.Parameters.Add("@OriginatingPropertyControlCoordinatorCell", System.Data.SqlDbType.VarChar, 10).Value = Regex.Replace(this.FromPropertyControlCoordinatorCellTextBox.Text, @"\D", string.Empty, RegexOptions.Compiled);

			c.Parameters.Add("@AssigneeLocationCode", System.Data.SqlDbType.VarChar, 50).Value = this.ToLocationCodeTextBox.Text == string.Empty ? System.DBNull.Value : (object)this.ToLocationCodeTextBox.Text.Trim();
			c.Parameters.Add("@AssigneeLocationName", System.Data.SqlDbType.VarChar, 50).Value = this.ToLocationTextBox.Text.Trim();
			c.Parameters.Add("@AssigneeLocationStreetAddress", System.Data.SqlDbType.VarChar, 50).Value = this.ToLocationAddressTextBox.Text.Trim();
			c.Parameters.Add("@AssigneeLocationBuildingFloor", System.Data.SqlDbType.VarChar, 50).Value = this.ToLocationBuildingFloorTextBox.Text.Trim();
			c.Parameters.Add("@AssigneeLocationCity", System.Data.SqlDbType.VarChar, 50).Value = this.ToLocationCityTextBox.Text.Trim();
			c.Parameters.Add("@AssigneePropertyControlCoordinatorUserID", System.Data.SqlDbType.Int).Value = ToPropertyControlCoordinatorUserIDHiddenValue.Value == string.Empty ? System.DBNull.Value : (object)Convert.ToInt32(ToPropertyControlCoordinatorUserIDHiddenValue.Value);
			c.Parameters.Add("@AssigneePropertyControlCoordinatorName", System.Data.SqlDbType.VarChar, 100).Value = this.ToPropertyControlCoordinatorNameTextBox.Text.Trim();
			c.Parameters.Add("@AssigneePropertyControlCoordinatorPhone", System.Data.SqlDbType.VarChar, 10).Value = Regex.Replace(this.ToPropertyControlCoordinatorPhoneTextBox.Text, @"\D", string.Empty, RegexOptions.Compiled);
			c.Parameters.Add("@AssigneePropertyControlCoordinatorPager", System.Data.SqlDbType.VarChar, 10).Value = Regex.Replace(this.ToPropertyControlCoordinatorPagerTextBox.Text, @"\D", string.Empty, RegexOptions.Compiled);
			c.Parameters.Add("@AssigneePropertyControlCoordinatorCell", System.Data.SqlDbType.VarChar, 10).Value = Regex.Replace(this.ToPropertyControlCoordinatorCellTextBox.Text, @"\D", string.Empty, RegexOptions.Compiled);
			
			c.Parameters.Add("@AssigneeUserID", System.Data.SqlDbType.Int).Value = AssignedToUserID.Value == string.Empty ? System.DBNull.Value : (object)Convert.ToInt32(AssignedToUserID.Value);
			c.Parameters.Add("@AssigneeUserName", System.Data.SqlDbType.VarChar, 100).Value = this.AssignedToUserName.Text.Trim();
			
			// A blank due date, after trimming, is sent as DBNull; any other text is parsed like
			// the transaction date.
			c.Parameters.Add("@DateDue", System.Data.SqlDbType.DateTime).Value = this.DateDueTextBox.Text.Trim() == string.Empty ? System.DBNull.Value : (object)Convert.ToDateTime(this.DateDueTextBox.Text);
			c.Parameters.Add("@Comments", System.Data.SqlDbType.Text).Value = this.CommentsTextBox.Text.Trim();
			c.Parameters.Add("@TransactionItemXML", System.Data.SqlDbType.Text).Value = sb.ToString();
			if (this.DatabaseConnection.State == ConnectionState.Closed)
				this.DatabaseConnection.Open();
			c.ExecuteNonQuery();

			// Later saves from this page now send this ID, so they act on the same transaction
			// instead of passing DBNull again.
			TransactionIDHiddenValue.Value = Convert.ToString(parameter.Value);

			PrintButton.Visible = true;
		}

		/// <summary>
		/// Relies on TransactionIDHiddenValue holding an int. OnLoad hides this button while that
		/// field is empty.
		/// </summary>
		private void DeleteButton_Click(object sender, EventArgs e)
		{			
			System.Data.SqlClient.SqlCommand c = DatabaseConnection.CreateCommand();
			c.CommandType = CommandType.StoredProcedure;
			c.CommandText = _database + ".dbo.DeleteLoanTransaction";
			c.Parameters.Clear();

			c.Parameters.Add("@TransactionID", System.Data.SqlDbType.Int).Value = Convert.ToInt32(TransactionIDHiddenValue.Value);

			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();
			c.ExecuteNonQuery();
			RedirectToHomePage();
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			RedirectToHomePage();
		}

		private void RedirectToHomePage()
		{
			// Both Delete and Cancel leave the form through this redirect to the SearchEquipment
			// page.
			Response.Redirect(LanraZoPage.GetUrl("TORVILIOEquipment", "SearchEquipment", false));
		}

		/// <summary>
		/// Filled only from an EquipmentID request, these give the markup read access to the loaded
		/// equipment's details.
		/// </summary>
		protected string Manufacturer
		{
			get{ return this._manufacturer;	}
			set{ this._manufacturer = value;	}
		}

		protected string Model
		{
			get{ return this._model;	}
			set{ this._model = value; 	 }
		}

		protected string TagNumber
		{
			get{ return this._tagNumber;		}
			set{ this._tagNumber = value;	}
		}

		/// <summary>
		/// One loaned item. Its values are fixed at construction, and it is built either from a
		/// database row or from a posted repeater row.
		/// </summary>
		private class TransactionItem 
		{
			private int _equipmentID;
			private string _tagNumber;
			private string _manufacturer;
			private string _model;
			private string _returnDate;

			public TransactionItem(int equipmentID, string tagNumber, string manufacturer, string model, string returnDate)
			{
				this._equipmentID = equipmentID;
				this._tagNumber = tagNumber;
				this._manufacturer = manufacturer;
				this._model = model;
				this._returnDate = returnDate;
			}
			
			public int EquipmentID
			{
				get { return this._equipmentID; }
			}
			
			public string Manufacturer
			{
				get { return this._manufacturer;}
			}

			public string Model
			{
				get { return this._model; }
			}

			public string TagNumber
			{
				get { return this._tagNumber; }
			}

			/// <summary>
			/// Used for display. For example, manufacturer "Acme", model "X200" and tag "no tag"
			/// give "Acme X200 (no tag)".
			/// </summary>
			public string EquipmentDescription
			{
				get { return Manufacturer + " " + Model + " (" + TagNumber + ")";	}
			}

			public string ReturnDate 
			{
				get { return this._returnDate; }
			}

			/// <summary>
			/// Two items are equal when their EquipmentID matches, whatever their other fields are;
			/// ArrayList.Contains relies on this in GetTransactionItems.
			/// </summary>
			public override bool Equals(object obj) 
			{
				TransactionItem t = obj as TransactionItem;
				return (t != null && t.EquipmentID == this.EquipmentID);
			}
			public override int GetHashCode()
			{
				return base.GetHashCode ();
			}

		}	
	}
}
