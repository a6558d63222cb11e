/*
 * Lets a staff directory user add or edit a location, with its name, address, phone, TTY and fax
 * numbers, county, region, division and a list of location codes, each optionally tied to a user.
 * On the first request for an existing LocationID the stored values and codes are read from the
 * database. On every postback the code list is rebuilt from numbered form fields and rebound to
 * the repeater. Submit validates the fields, serializes the codes to XML and calls the save
 * procedure, while delete calls its own procedure. Both redirect to the maintenance page on
 * success and report failures through the PageErrors control; users below authority 4 see a
 * refusal, and level-4 users are held to their own division.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Security;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using LanraZo.Modules.Error;
using LanraZo.Code;
using LanraZo.Code.Controls;

namespace LanraZo.Modules.StaffDirectory
{
	public class EditLocation : LanraZoBaseUserControl
	{
		protected PageErrors PageErrors;
		protected CachedDropDownList DivisionIDDropDownList;
		protected TextBox LocationNameTextBox;
		/// <summary>
		/// Set invalid by hand when the save procedure reports that the name is taken.
		/// </summary>
		protected CustomValidator LocationNameInUseCustomValidator;
		protected TextBox StreetAddressTextBox;
		protected TextBox SuiteNumberTextBox;
		protected TextBox CityTextBox;
		protected TextBox ZipCodeTextBox;
		/// <summary>
		/// This and the phone, TTY and fax validators are set directly in SubmitButton_Click.
		/// </summary>
		protected CustomValidator ZipCodeCustomValidator;
		protected TextBox PhoneTextBox;
		protected CustomValidator PhoneCustomValidator;
		protected TextBox TTYTextBox;
		protected CustomValidator TTYCustomValidator;
		protected TextBox FaxTextBox;
		protected CustomValidator FaxCustomValidator;
		protected Button SubmitButton;
		protected Button DeleteButton;
		/// <summary>
		/// Set invalid by hand when the delete procedure refuses the delete.
		/// </summary>
		protected CustomValidator CannotDeleteLocationCustomValidator;
		protected Button CancelButton;
		protected PlaceHolder CanEditLocationsPlaceHolder;
		protected PlaceHolder NotInSameDivisionPlaceHolder;
		protected PlaceHolder NotEnoughAuthorityToEditPlaceHolder;
		protected Repeater LocationCodeRepeater;
		protected DropDownList RegionDropDownList;
		protected DropDownList CountyDropDownList;
		/// <summary>
		/// Location codes for the current request: filled from the database on the first request
		/// and from posted form fields on postbacks, then bound to the repeater and serialized on
		/// save.
		/// </summary>
		private IList _locationCodes;
		#region Constructors
		public EditLocation()
		{
			// A new control instance is created for each request, so the list starts empty each
			// time.
			_locationCodes = new ArrayList();
		}
		#endregion

		#region Page Events
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Below authority 4 the edit area is replaced by a refusal message.
			if (StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) < 4)
			{
				NotEnoughAuthorityToEditPlaceHolder.Visible = true;
				CanEditLocationsPlaceHolder.Visible = false;
			}

			StaffDirectoryUtilities.InitializeDivisionDropDownList(DivisionIDDropDownList);

			// Level-4 users get their own division preselected and fixed.
			if (StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) == 4)
			{
				DivisionIDDropDownList.Items.FindByValue(StaffDirectoryUtilities.GetStaffDirectoryDivisionID(LanraZoUser).ToString()).Selected = true;
				DivisionIDDropDownList.ReadOnly = true;
			}

			SubmitButton.Click += SubmitButton_Click;
			CancelButton.Click += CancelButton_Click;
			DeleteButton.Click += DeleteButton_Click;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// No integer LocationID means add mode: the title is relabelled and the delete button
			// hidden.
			if (!Utility.IsInt(Request.QueryString["LocationID"]))
			{
				LanraZoPage.PageTitle = LanraZoPage.PageTitle.Replace("Edit", "Add");
				DeleteButton.Visible = false;
			}
			else
			{
				// Loads stored values only on the first request so posted edits survive postbacks.
				if (!IsPostBack)
					GetLocationInformation();

				// A level-4 user viewing a location in another division loses the edit form.
				if (DivisionIDDropDownList.SelectedItem.Value != string.Empty &&
					StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) == 4 &&
					StaffDirectoryUtilities.GetStaffDirectoryDivisionID(LanraZoUser) !=
					Convert.ToInt32(DivisionIDDropDownList.SelectedItem.Value))
				{
					NotInSameDivisionPlaceHolder.Visible = true;
					CanEditLocationsPlaceHolder.Visible = false;
				}

				DivisionIDDropDownList.ReadOnly = true;
			}

			// On a postback the code list comes only from the form, because GetLocationInformation
			// runs on the first request only. Rebinding shows added rows and drops deleted ones,
			// and an empty list hides the repeater.
			if (IsPostBack)
			{
				GetLocationCodes();
				LocationCodeRepeater.DataSource = _locationCodes;
				LocationCodeRepeater.DataBind();
				LocationCodeRepeater.Visible = LocationCodeRepeater.Items.Count != 0;
			}
		}
		#endregion

		#region Database Methods
		/// <summary>
		/// Reads one location's fields from output parameters and its codes from the result rows,
		/// then binds the codes to the repeater.
		/// </summary>
		private void GetLocationInformation()
		{
			SqlDataReader DatabaseDataReader = null;

			try
			{
				SqlCommand DatabaseCommand = DatabaseConnection.CreateCommand();
				DatabaseCommand.CommandType = CommandType.StoredProcedure;
				DatabaseCommand.CommandText = "dbo.GetLocationInformation";

				DatabaseCommand.Parameters.Clear();

				DatabaseCommand.Parameters.Add("@LocationID", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["LocationID"]);

				SqlParameter NameParameter = DatabaseCommand.Parameters.Add("@Name", SqlDbType.NVarChar, 100);
				NameParameter.Direction = ParameterDirection.Output;

				SqlParameter StreetAddressParameter = DatabaseCommand.Parameters.Add("@StreetAddress", SqlDbType.NVarChar, 50);
				StreetAddressParameter.Direction = ParameterDirection.Output;

				SqlParameter SuiteNumberParameter = DatabaseCommand.Parameters.Add("@SuiteNumber", SqlDbType.NVarChar, 50);
				SuiteNumberParameter.Direction = ParameterDirection.Output;

				SqlParameter CityParameter = DatabaseCommand.Parameters.Add("@City", SqlDbType.NVarChar, 50);
				CityParameter.Direction = ParameterDirection.Output;

				SqlParameter ZipCodeParameter = DatabaseCommand.Parameters.Add("@ZipCode", SqlDbType.NVarChar, 10);
				ZipCodeParameter.Direction = ParameterDirection.Output;

				SqlParameter PhoneParameter = DatabaseCommand.Parameters.Add("@Phone", SqlDbType.NVarChar, 14);
				PhoneParameter.Direction = ParameterDirection.Output;

				SqlParameter TTYParameter = DatabaseCommand.Parameters.Add("@TTY", SqlDbType.NVarChar, 14);
				TTYParameter.Direction = ParameterDirection.Output;

				SqlParameter FaxParameter = DatabaseCommand.Parameters.Add("@Fax", SqlDbType.NVarChar, 14);
				FaxParameter.Direction = ParameterDirection.Output;

				SqlParameter CountyParameter = DatabaseCommand.Parameters.Add("@County", SqlDbType.NVarChar, 20);
				CountyParameter.Direction = ParameterDirection.Output;

				SqlParameter RegionParameter = DatabaseCommand.Parameters.Add("@Region", SqlDbType.Int);
				RegionParameter.Direction = ParameterDirection.Output;

				SqlParameter DivisionIDParameter = DatabaseCommand.Parameters.Add("@DivisionID", SqlDbType.Int);
				DivisionIDParameter.Direction = ParameterDirection.Output;

				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();

				// Each row is one location code; the address fields come back as output
				// parameters, not as columns.
				DatabaseDataReader = DatabaseCommand.ExecuteReader(CommandBehavior.SingleResult);

				// A null UserID gives an empty string and a null FirstName gives an empty name;
				// otherwise the first and last names are joined by a space, so A and B give "A B".
				while (DatabaseDataReader.Read())
					_locationCodes.Add(new LocationCode(
						(string) DatabaseDataReader["LocationCode"],
						(string) DatabaseDataReader["Description"],
						Convert.IsDBNull(DatabaseDataReader["UserID"]) ? string.Empty : Convert.ToString(DatabaseDataReader["UserID"]),
						Convert.IsDBNull(DatabaseDataReader["FirstName"]) ? string.Empty : ((string) DatabaseDataReader["FirstName"]) + " " + ((string) DatabaseDataReader["LastName"])
						));

				// SqlClient fills output parameters only after the reader is closed, so this Close
				// must come before the parameter values are read.
				DatabaseDataReader.Close();

				// A null name leaves the form empty.
				if (!Convert.IsDBNull(NameParameter.Value))
				{
					LocationNameTextBox.Text = (string) NameParameter.Value;
					StreetAddressTextBox.Text = (string) StreetAddressParameter.Value;
					SuiteNumberTextBox.Text = (string) SuiteNumberParameter.Value;
					CityTextBox.Text = (string) CityParameter.Value;
					ZipCodeTextBox.Text = (string) ZipCodeParameter.Value;
					PhoneTextBox.Text = (string) PhoneParameter.Value;
					TTYTextBox.Text = (string) TTYParameter.Value;
					FaxTextBox.Text = (string) FaxParameter.Value;

					// County, region and division are selected only when the value is not null and
					// is present in the list, so an unknown value leaves the current selection.
					if (CountyParameter.Value != DBNull.Value && CountyDropDownList.Items.FindByValue(CountyParameter.Value.ToString()) != null)
						CountyDropDownList.Items.FindByValue(CountyParameter.Value.ToString()).Selected = true;

					if (RegionParameter.Value != DBNull.Value && RegionDropDownList.Items.FindByValue(RegionParameter.Value.ToString()) != null)
						RegionDropDownList.Items.FindByValue(RegionParameter.Value.ToString()).Selected = true;

					if (DivisionIDParameter.Value != DBNull.Value && DivisionIDDropDownList.Items.FindByValue(DivisionIDParameter.Value.ToString()) != null)
					{
						// Clears the division OnInit may have preselected, since a DropDownList
						// rendered with two selected items throws.
						DivisionIDDropDownList.ClearSelection();
						DivisionIDDropDownList.Items.FindByValue(DivisionIDParameter.Value.ToString()).Selected = true;
					}
				}
			}
			finally
			{
				// Closes the reader if an exception was thrown before the explicit Close.
				if (DatabaseDataReader != null)
					DatabaseDataReader.Close();
			}

			LocationCodeRepeater.DataSource = _locationCodes;
			LocationCodeRepeater.DataBind();
			LocationCodeRepeater.Visible = LocationCodeRepeater.Items.Count != 0;
		}

		/// <summary>
		/// Rebuilds the code list from posted fields named LocationCode, Description, UserID,
		/// UserName and Delete, each followed by a shared row suffix. For the key "LocationCode3"
		/// the suffix is "3", so Description3 and UserID3 are read. The row is skipped when its
		/// code is empty or when a Delete3 field was posted.
		/// </summary>
		private void GetLocationCodes()
		{
			foreach (string Key in Request.Form.AllKeys)
				if (Key.StartsWith("LocationCode"))
				{
					string Index = Key.Substring("LocationCode".Length);

					if (Request["LocationCode" + Index] != string.Empty && Request.Form["Delete" + Index] == null)
					{
						LocationCode NewLocationCode = new LocationCode(
							Request.Form["LocationCode" + Index],
							Request.Form["Description" + Index],
							Request.Form["UserID" + Index],
							Request.Form["UserName" + Index]
							);

						// Contains uses LocationCode.Equals, which compares only the code, so a
						// later row with the same code is dropped and the first one kept.
						if (!_locationCodes.Contains(NewLocationCode))
							_locationCodes.Add(NewLocationCode);
					}
				}
		}
		#endregion
		#region Form Handling Methods
		private void SubmitButton_Click(object sender, EventArgs e)
		{
			// Page.Validate runs the declared validators, then the custom validators are set by
			// hand; Page.IsValid checks all of them, these included.
			Page.Validate();

			// The zip code is required and passes only when Utility.GetZip returns non-empty text.
			// Phone, TTY and fax may be blank, but non-blank text must yield digits.
			ZipCodeCustomValidator.IsValid = Utility.GetZip(ZipCodeTextBox.Text.Trim()) != string.Empty;
			PhoneCustomValidator.IsValid = PhoneTextBox.Text.Trim() == string.Empty || Utility.GetPhoneDigits(PhoneTextBox.Text.Trim()) != string.Empty;
			TTYCustomValidator.IsValid = TTYTextBox.Text.Trim() == string.Empty || Utility.GetPhoneDigits(TTYTextBox.Text.Trim()) != string.Empty;
			FaxCustomValidator.IsValid = FaxTextBox.Text.Trim() == string.Empty || Utility.GetPhoneDigits(FaxTextBox.Text.Trim()) != string.Empty;
			if (!Page.IsValid)
				PageErrors.FillErrors();
			else
			{
				SqlCommand DatabaseCommand = DatabaseConnection.CreateCommand();
				DatabaseCommand.CommandType = CommandType.StoredProcedure;
				DatabaseCommand.CommandText = "dbo.SaveLocation";

				DatabaseCommand.Parameters.Clear();

				DatabaseCommand.Parameters.Add("@LocationID", SqlDbType.Int).Value = Utility.IsInt(Request.QueryString["LocationID"]) ? Convert.ToInt32(Request.QueryString["LocationID"]) : Convert.DBNull;

				// The trimmed text is saved as typed, not the cleaned value from GetZip or
				// GetPhoneDigits.
				DatabaseCommand.Parameters.Add("@Name", SqlDbType.NVarChar, 100).Value = LocationNameTextBox.Text.Trim();
				DatabaseCommand.Parameters.Add("@StreetAddress", SqlDbType.NVarChar, 50).Value = StreetAddressTextBox.Text.Trim();
				DatabaseCommand.Parameters.Add("@SuiteNumber", SqlDbType.NVarChar, 50).Value = SuiteNumberTextBox.Text.Trim();
				DatabaseCommand.Parameters.Add("@City", SqlDbType.NVarChar, 50).Value = CityTextBox.Text.Trim();
				DatabaseCommand.Parameters.Add("@ZipCode", SqlDbType.NVarChar, 10).Value = ZipCodeTextBox.Text.Trim();
				DatabaseCommand.Parameters.Add("@Phone", SqlDbType.NVarChar, 14).Value = PhoneTextBox.Text.Trim();
				DatabaseCommand.Parameters.Add("@TTY", SqlDbType.NVarChar, 14).Value = TTYTextBox.Text.Trim();
				DatabaseCommand.Parameters.Add("@Fax", SqlDbType.NVarChar, 14).Value = FaxTextBox.Text.Trim();
				DatabaseCommand.Parameters.Add("@County", SqlDbType.NVarChar, 20).Value = CountyDropDownList.SelectedItem.Value.Trim();
				// An empty region choice is stored as SQL NULL.
				DatabaseCommand.Parameters.Add("@Region", SqlDbType.Int).Value =
					(RegionDropDownList.SelectedItem.Value == string.Empty) ? Convert.DBNull : Convert.ToInt32(RegionDropDownList.SelectedItem.Value);
				DatabaseCommand.Parameters.Add("@DivisionID", SqlDbType.Int).Value = Convert.ToInt32(DivisionIDDropDownList.SelectedItem.Value);

				// Every code in the current list is sent in one XML value, so the save procedure
				// receives the full set.
				DatabaseCommand.Parameters.Add("@LocationCodeXML", SqlDbType.Xml).Value = GetLocationCodeXML();

				SqlParameter IsLocationNameUniqueParameter = DatabaseCommand.Parameters.Add("@IsLocationNameUnique", SqlDbType.Bit);
				IsLocationNameUniqueParameter.Direction = ParameterDirection.Output;

				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();

				DatabaseCommand.ExecuteNonQuery();

				// A taken name keeps the user on the form with the in-use error.
				if (!(bool)IsLocationNameUniqueParameter.Value)
				{
					LocationNameInUseCustomValidator.IsValid = false;
					PageErrors.FillErrors();
				}
				else
					RedirectToStaffDirectoryMaintenance();
			}
		}

		/// <summary>
		/// Builds one locationcode element per list item with number, description and userid
		/// attributes; user names are left out. Values are escaped, so a code A&amp;B becomes
		/// A&amp;amp;B, and an empty list gives &lt;root&gt;&lt;/root&gt;.
		/// </summary>
		private string GetLocationCodeXML()
		{
			StringBuilder LocationCodeXML = new StringBuilder();
			LocationCodeXML.Append("<root>");

			foreach (LocationCode Item in _locationCodes)
				LocationCodeXML.Append("<locationcode number=\"" + SecurityElement.Escape(Item.Code) + "\" description=\"" + SecurityElement.Escape(Item.Description) + "\" userid=\"" + SecurityElement.Escape(Item.UserID) + "\" />");

			LocationCodeXML.Append("</root>");
			return LocationCodeXML.ToString();
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			RedirectToStaffDirectoryMaintenance();
		}

		private void DeleteButton_Click(object sender, EventArgs e)
		{
			SqlCommand DatabaseCommand = DatabaseConnection.CreateCommand();
			DatabaseCommand.CommandType = CommandType.StoredProcedure;
			DatabaseCommand.CommandText = "dbo.DeleteLocation";

			DatabaseCommand.Parameters.Clear();

			// The delete button is hidden in add mode, so LocationID is expected to be an integer
			// here.
			DatabaseCommand.Parameters.Add("@LocationID", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["LocationID"]);

			SqlParameter CanDeleteLocationParameter = DatabaseCommand.Parameters.Add("@CanDeleteLocation", SqlDbType.Bit);
			CanDeleteLocationParameter.Direction = ParameterDirection.Output;

			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			DatabaseCommand.ExecuteNonQuery();

			// When the procedure refuses the delete, the error is shown through the validator and
			// the page stays.
			if (!(bool)CanDeleteLocationParameter.Value)
			{
				CannotDeleteLocationCustomValidator.IsValid = false;
				PageErrors.FillErrors();
			}
			else
				RedirectToStaffDirectoryMaintenance();
		}
		#endregion
		#region URL Directing
		/// <summary>
		/// The single-argument Redirect ends the response, so nothing after a call to this method
		/// runs.
		/// </summary>
		private void RedirectToStaffDirectoryMaintenance()
		{
			Response.Redirect(LanraZoPage.GetUrl("StaffDirectory", "Maintenance", false));
		}
		#endregion
		#region Location Code
		/// <summary>
		/// One row of the code list; its values are fixed at construction.
		/// </summary>
		private class LocationCode
		{
			#region Private Variables
			private string _code;
			private string _description;
			private string _userID;
			private string _userName;
			#endregion
			#region Constructors
			public LocationCode(string code, string description, string userID, string userName)
			{
				_code = code;
				_description = description;
				_userID = userID;
				_userName = userName;
			}
			#endregion
			#region Properties
			public string Code { get { return _code; } }
			public string Description { get { return _description; } }
			public string UserID { get { return _userID; } }
			public string UserName { get { return _userName; } }
			#endregion

			/// <summary>
			/// Two codes are equal when their Code strings match, whatever their description or
			/// user; GetLocationCodes relies on this to drop duplicates.
			/// </summary>
			public override bool Equals(object obj)
			{
				LocationCode item = obj as LocationCode;
				return item != null && item.Code == Code;
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
		}
		#endregion
	}
}
