/*
 * Drives the form for adding or editing one staff directory entry. OnInit picks the division, from
 * the DivisionID query value, the edited user's record or the editor's own division, and on a
 * first request either fills the form from the record or seeds one blank location row and one
 * blank job title row. On postback OnLoad rebuilds every row list from the posted form, then
 * CheckAuthorization hides the form or narrows what may change. ItemCreated handlers advance the
 * counters and flags that markup helpers and placeholder toggles read during and after binding.
 * Saving runs one stored procedure, while delete and cancel return to the search page.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using LanraZo.Code.Controls;
using LanraZo.Modules.Error;

namespace LanraZo.Modules.StaffDirectory
{
	/// <summary>
	/// Relies on members of LanraZoBaseUserControl used throughout: LanraZoUser, the site and
	/// control configs, LanraZoPage and the shared DatabaseConnection. Each query here opens that
	/// connection when it is closed and leaves it open afterwards.
	/// </summary>
	public class EditStaff : LanraZoBaseUserControl
	{
        /// <summary>
        /// CannotEditUserPlaceHolder and CanEditUserPlaceHolder are flipped together whenever
        /// access is refused, and one of the three reason placeholders is shown with them. The
        /// submit and delete handlers treat CanEditUserPlaceHolder.Visible as the outcome of the
        /// access checks.
        /// </summary>
        protected PlaceHolder CannotEditUserPlaceHolder;
        protected PlaceHolder LoginToEditPlaceHolder;
        protected PlaceHolder NotAuthorizedToEditPlaceHolder;
        protected PlaceHolder UserIsNotInYourDivisionPlaceHolder;
        protected PlaceHolder CanEditUserPlaceHolder;
        protected PageErrors PageErrors;
        protected TextBox UserNameTextBox;
        /// <summary>
        /// Holds the stored user name and is set only when GetUserInformation reads a record.
        /// Because it is posted back with the form, a non-empty value is how CheckAuthorization
        /// tells editing an existing entry from adding a new one on every later request.
        /// </summary>
        protected HtmlInputHidden OriginalUserNameHiddenValue;
        protected CustomValidator UserNameInUseCustomValidator;
        protected RequiredFieldValidator UserNameRequiredFieldValidator;
        protected TextBox FirstNameTextBox;
        protected TextBox MiddleInitialTextBox;
        protected TextBox LastNameTextBox;
        /// <summary>
        /// ReadOnlyDropDownList exposes a ReadOnly flag, which CheckAuthorization sets for editors
        /// who may not change the employee type or the authority.
        /// </summary>
        protected ReadOnlyDropDownList EmployeeTypeDropDownList;
        protected ReadOnlyDropDownList AuthorityIDDropDownList;
        protected Repeater PhoneNumberRepeater;
        protected PlaceHolder EditOrgUnitsPlaceHolder;
        protected Repeater OrgUnitRepeater;
        protected PlaceHolder EditJobTitlesPlaceHolder;
        protected TextBox CommentsTextBox;
        protected Button SubmitButton, DeleteButton, CancelButton;
        /// <summary>
        /// Refreshed from _divisionID in OnLoad on every request that is not a cancel.
        /// </summary>
        protected HtmlInputHidden DivisionID;
        protected Repeater LocationRepeater;
        protected Repeater JobTitleRepeater;
        protected PlaceHolder UserDoesNotHaveTTYNumberPlaceHolder;
        protected PlaceHolder UserDoesNotHaveFaxNumberPlaceHolder;
        protected PlaceHolder UserDoesNotHaveAnyPhoneNumbersPlaceHolder;
        protected PlaceHolder UserDoesNotHaveAnOrgUnitPlaceHolder;
        protected PlaceHolder PasswordPlaceHolder;
        protected TextBox PasswordTextBox;

	    private int _divisionID;
        /// <summary>
        /// Row counters are zero at construction and are raised once per data row by the
        /// ItemCreated handlers. The code here binds each repeater at most once per request. After
        /// binding, a counter therefore equals that repeater's row count, and during binding it is
        /// the 1-based number of the row being built.
        /// </summary>
        private int _phoneNumberCounter;
        private int _locationCounter;
        private int _orgUnitCounter;
        private int _jobTitleCounter;
        /// <summary>
        /// Holds the selected location IDs as strings, one per repeater row in row order. An empty
        /// string stands for a row with nothing chosen, and the list gets one such entry whenever
        /// it would otherwise be empty, so the repeater still renders a row. _selectedJobTitles
        /// works the same way.
        /// </summary>
        private IList _selectedLocations;
        /// <summary>
        /// Holds the division-wide choices for the location selects, with a blank item first. The
        /// object can be the cached instance shared with other requests, and it is only read here.
        /// </summary>
        private ListItemCollection _locationListItemCollection;
        private IList _selectedJobTitles;
        private ListItemCollection _jobTitleListItemCollection;
        private bool _canEditOrgUnits = false;
        private bool _canEditJobTitles = false;
		/// <summary>
		/// Set by the phone and org unit ItemCreated handlers while their repeaters bind, and read
		/// afterwards to decide which "does not have" placeholders to show. _hasTTYNumber and
		/// _hasFaxNumber are matched on the PhoneType value.
		/// </summary>
		private bool _hasPhoneNumbers = false;
		private bool _hasTTYNumber;
		private bool _hasFaxNumber;
		private bool _hasOrgUnits;
		/// <summary>
		/// Filled either from a data reader on the first request or from Request.Form on postback,
		/// then bound to the phone and org unit repeaters.
		/// </summary>
		private RequestFormDataTable _phoneNumberDataTable;
		private RequestFormDataTable _orgUnitDataTable;

		public EditStaff()
		{
			this._hasFaxNumber = false;
			this._hasFaxNumber = false;
			this._hasOrgUnits = false;
			this._phoneNumberCounter = 0;
			this._locationCounter = 0;
			this._orgUnitCounter = 0;
			this._jobTitleCounter = 0;

			// Init phoneNumberDataTable.
			_phoneNumberDataTable = new RequestFormDataTable();
			// Code elsewhere looks up the PhoneNumber, Extension and PhoneType columns by name, so
			// renaming them here means changing SubmitButton_Click and
			// PhoneNumberRepeater_ItemCreated too.
			_phoneNumberDataTable.Columns.Add(new RequestFormDataColumn("PhoneNumber", "Phone", "PhoneNumber", "number", typeof(string), false, null));
			_phoneNumberDataTable.Columns.Add(new RequestFormDataColumn("Extension", "Extension", "PhoneNumberExtension", "extension", typeof(string), true, string.Empty));
			_phoneNumberDataTable.Columns.Add(new RequestFormDataColumn("PhoneType", "PhoneType", "PhoneNumberType", "type", typeof(string), false, null));
			_phoneNumberDataTable.Columns.Add(new RequestFormDataColumn("PrivateNumber", "PrivateNumber", "PrivatePhoneNumber", "privatenumber", typeof(bool), false, null));

			// Init orgUnitDataTable.
			_orgUnitDataTable = new RequestFormDataTable();
			// OrgUnitID is the column used for duplicate removal and for the CSV sent as
			// @OrgUnitIDs on save.
			_orgUnitDataTable.Columns.Add(new RequestFormDataColumn("OrgUnitID", typeof(int), false, null));
			_orgUnitDataTable.Columns.Add(new RequestFormDataColumn("OrgUnit", "Name", "OrgUnit", string.Empty, typeof(string), false, null));
		}

		/// <summary>
		/// Handlers are attached before any binding, so rows bound later in this method or in
		/// GetUserInformation are counted. Access is decided here in two early checks, then the
		/// division and the choice lists are loaded; CheckAuthorization in OnLoad adds the finer
		/// checks.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit (e);
            this.SubmitButton.Click += new System.EventHandler(this.SubmitButton_Click);
            this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
			this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			this.LocationRepeater.ItemCreated += new RepeaterItemEventHandler(this.LocationRepeater_ItemCreated);
			this.JobTitleRepeater.ItemCreated += new RepeaterItemEventHandler(this.JobTitleRepeater_ItemCreated);
			this.OrgUnitRepeater.ItemCreated += new RepeaterItemEventHandler(this.OrgUnitRepeater_ItemCreated);
            this.PhoneNumberRepeater.ItemCreated += new RepeaterItemEventHandler(this.PhoneNumberRepeater_ItemCreated);

			// A cancel postback carries the button's name in the form. Skipping all setup avoids
			// database work, and the Click handler still redirects to the search page.
			if (Request.Form[CancelButton.UniqueID] != null)
				return;
			
			// Does not have a userid, not an admin staffdir user.
			if (!Utility.IsInt(Request.QueryString["UserID"]) && StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(base.LanraZoUser, base.LanraZoSiteConfig) < 3)
			{
				this.CannotEditUserPlaceHolder.Visible = true;
				this.CanEditUserPlaceHolder.Visible = false;
				this.NotAuthorizedToEditPlaceHolder.Visible = true;
				return;
			}

			// Divisionid querystring is set, not an admin staffdir user.
			bool hasDivisionIDQuerystring = Utility.IsInt(Request.QueryString["DivisionID"]);
			// Stays true unless the first-request record load below runs, because
			// GetUserInformation already fetches the lists and binds the repeaters.
			bool gettingLocationItems = true;
			// A DivisionID override is accepted only from an editor whose authority is exactly 5.
			// Any other editor is refused before anything is loaded.
			if (hasDivisionIDQuerystring && StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(base.LanraZoUser, base.LanraZoSiteConfig) != 5)
			{
				this.CannotEditUserPlaceHolder.Visible = true;
				this.CanEditUserPlaceHolder.Visible = false;
				this.NotAuthorizedToEditPlaceHolder.Visible = true;
				return;
			}

			// Get the _divisionID.
			if (hasDivisionIDQuerystring)
				this._divisionID = Convert.ToInt32(Request.QueryString["DivisionID"]);
			else if (Utility.IsInt(Request.QueryString["UserID"]))
			{
				// On the first request the division comes from the stored record inside
				// GetUserInformation, which also fills the form.
				if (!IsPostBack)
				{
					GetUserInformation();
					gettingLocationItems = false;
				}
				else // the edited user's own division, as on the first request
					this._divisionID = new LanraZo.WebServices.GetUserInformation.GetUserInformation().GetInformation(Convert.ToInt32(Request.QueryString["UserID"])).DivisionID;
			}
			else
				this._divisionID = StaffDirectoryUtilities.GetStaffDirectoryDivisionID(base.LanraZoUser);

			if (!gettingLocationItems)
				return;

			// Get locations and job titles from cache or from the database.
			this._locationListItemCollection = this.GetDropDownListGroupItems("Locations", "LocationID", "Name", "SELECT dbo.Location.LocationID, dbo.Location.Name FROM dbo.Location WHERE dbo.Location.DivisionID = @DivisionID ORDER BY dbo.Location.Name ASC");
			this._jobTitleListItemCollection = this.GetDropDownListGroupItems("JobTitles", "JobTitleID", "Name", "SELECT dbo.JobTitle.JobTitleID, dbo.JobTitle.Name FROM dbo.JobTitle WHERE dbo.JobTitle.DivisionID = @DivisionID ORDER BY dbo.JobTitle.Name ASC");

			// Only the add path reaches here on a first request. One blank entry makes each
			// repeater render a single empty select, and the authority list starts at the
			// division's default. That default value must be one of the list's items.
			if (!IsPostBack)
			{
				this._selectedLocations = new ArrayList();
				this._selectedLocations.Add("");
				this.LocationRepeater.DataSource = this._selectedLocations;
				this.LocationRepeater.DataBind();

				this._selectedJobTitles = new ArrayList();
				this._selectedJobTitles.Add("");
				this.JobTitleRepeater.DataSource = this._selectedJobTitles;
				this.JobTitleRepeater.DataBind();

				// Select the division's default authority.
				this.AuthorityIDDropDownList.Items.FindByValue(this.GetDefaultStaffDirectoryAuthority().ToString()).Selected = true;
			}
		}

		private int GetDefaultStaffDirectoryAuthority()
		{
			SqlCommand cmd = DatabaseConnection.CreateCommand();
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.CommandText = "dbo.GetDefaultAuthorityForDivision";
			cmd.Parameters.Clear();
			cmd.Parameters.Add("@DivisionID", SqlDbType.Int).Value = this._divisionID;
			SqlParameter authorityIDParameter = cmd.Parameters.Add("@DefaultAuthorityID", SqlDbType.Int);
			authorityIDParameter.Direction = ParameterDirection.Output;
			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();
			cmd.ExecuteNonQuery();
			return (int)authorityIDParameter.Value;
		}

		/// <summary>
		///		Determines if the user has access to edit the current staff directory listing.
		/// </summary>
		private void CheckAuthorization()
		{
			// When editing an existing user, the editor must be logged in, must not be below the
			// user's authority and must be in the same division unless a top level administrator.
			if (this.OriginalUserNameHiddenValue.Value != "")
			{
				// Response.Redirect ends the request here. A visitor who is not logged in is sent
				// to the login page, with the current address URL-encoded as the url value.
				if (!this.LanraZoUser.IsLoggedIn)
					Response.Redirect(this.LanraZoPage.GetUrl("User", "Login", false) + "&url=" + Server.UrlEncode(Request.Url.ToString()));
				else
				{
					// An editor cannot edit a record that carries a higher authority than their
					// own; for example, an editor at 3 opening a record set to 4 is refused. A
					// blank selection skips this check.
					if ((this.AuthorityIDDropDownList).SelectedItem.Value != "" && StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(base.LanraZoUser, base.LanraZoSiteConfig) < Convert.ToInt32((this.AuthorityIDDropDownList).SelectedItem.Value))
					{
						CannotEditUserPlaceHolder.Visible = true;
						CanEditUserPlaceHolder.Visible = false;
						this.NotAuthorizedToEditPlaceHolder.Visible = true;
						return;
					}

					// Editors below 5 are limited to records in their own division.
					if (StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(base.LanraZoUser, base.LanraZoSiteConfig) < 5 && StaffDirectoryUtilities.GetStaffDirectoryDivisionID(base.LanraZoUser) != this._divisionID)
					{
						CannotEditUserPlaceHolder.Visible = true;
						CanEditUserPlaceHolder.Visible = false;
						this.UserIsNotInYourDivisionPlaceHolder.Visible = true;
						return;
					}
				}
			}

			// Editing another existing user requires a higher authority.
			int minimumAuthority = (this.OriginalUserNameHiddenValue.Value != string.Empty && (!Utility.IsInt(Request.QueryString["UserID"]) || this.LanraZoUser.UserID != Convert.ToInt32(Request.QueryString["UserID"])))
				? 3 : 1;

			// Check authorization in the normal manner.
			int authorityThreshold = ((StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(base.LanraZoUser, base.LanraZoSiteConfig) < 1) && (this.OriginalUserNameHiddenValue.Value == string.Empty))
				? 1 : StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(base.LanraZoUser, base.LanraZoSiteConfig);
			// minimumAuthority is 3 when the record being edited is not the editor's own (no
			// numeric UserID, or a different one), and 1 otherwise. authorityThreshold is the
			// editor's authority, lifted to 1 when adding with an authority below 1. Adding at 0
			// gives 1 against 1 and passes, editing someone else at 2 gives 2 against 3 and is
			// refused, and editing oneself at 1 passes.
			if (authorityThreshold < minimumAuthority)
			{
				CannotEditUserPlaceHolder.Visible = true;
				CanEditUserPlaceHolder.Visible = false;
				this.NotAuthorizedToEditPlaceHolder.Visible = true;
				return;
			}

			// Below 3 the employee type is shown but cannot be changed.
			if(authorityThreshold < 3)
				this.EmployeeTypeDropDownList.ReadOnly = true;

			// Delete needs a numeric UserID, an authority above 2 and an authority no lower than
			// the record's. An editor at 4 sees it on a record at 4, while an editor at 3 does
			// not.
			this.DeleteButton.Visible = Utility.IsInt(Request.QueryString["UserID"]) && authorityThreshold > 2 && !(authorityThreshold < Utility.GetInt((this.AuthorityIDDropDownList).SelectedItem.Value));

			// Job titles and org units become editable above 1, and the same flags tell
			// dbo.SaveStaff whether to save those lists.
			this._canEditJobTitles = authorityThreshold > 1;
			this.EditJobTitlesPlaceHolder.Visible = authorityThreshold > 1;

			this._canEditOrgUnits = authorityThreshold > 1;
			this.EditOrgUnitsPlaceHolder.Visible = authorityThreshold > 1;

			// The authority list is frozen when the record outranks the editor or when editors are
			// editing themselves. Otherwise options above the editor's authority are removed, so
			// with authority 3 any item valued 4 or 5 goes while the blank item and 1 to 3 stay.
			// Items are gathered first and removed in a second loop, because removing from Items
			// during its own foreach would break the enumeration.
			if(authorityThreshold < Utility.GetInt((this.AuthorityIDDropDownList).SelectedItem.Value) || (Utility.IsInt(Request.QueryString["UserID"]) && this.LanraZoUser.UserID == Convert.ToInt32(Request.QueryString["UserID"])))
				this.AuthorityIDDropDownList.ReadOnly = true;
			else
			{
				IList invalidAuthorities = new ArrayList();
				foreach(ListItem item in (this.AuthorityIDDropDownList).Items)
					if(item.Value != string.Empty && Convert.ToInt32(item.Value) > authorityThreshold)
						invalidAuthorities.Add(item);
				foreach(ListItem item in invalidAuthorities)
					(this.AuthorityIDDropDownList).Items.Remove(item);
			}

            // The validate on the server is done before CheckAuthorization(), that means that the validator 
            // will still fail. So we need to disable it.
            if (authorityThreshold > 2 && Convert.ToBoolean(this.LanraZoControlConfig.Settings["AllowBlankUserNames"]))
            {
                this.UserNameRequiredFieldValidator.Enabled = false;
                // Padding with spaces matches only the whole required token, so "username
                // required" becomes "username".
                this.UserNameTextBox.CssClass = (" " + this.UserNameTextBox.CssClass + " ").Replace(" required ", "").Trim();
            }
		}

		/// <summary>
		/// Returns the division's items for a select: a blank item first, then one item per row,
		/// with text from textKey and value from valueKey. The result is cached under cacheKey plus
		/// the division ID, for example Locations12, with a 60-second absolute expiry. Table
		/// changes therefore show up within a minute, and every request in that window shares one
		/// collection instance.
		/// </summary>
		private ListItemCollection GetDropDownListGroupItems(string cacheKey, string valueKey, string textKey, string sqlQuery)
		{
			// Items are cached per division.
			if (Cache[cacheKey + this._divisionID] != null)
				return (ListItemCollection)Cache[cacheKey + this._divisionID];

			SqlDataReader dr = null;
			try
			{
				SqlCommand cmd = DatabaseConnection.CreateCommand();
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = sqlQuery;
				cmd.Parameters.Clear();
				cmd.Parameters.Add("@DivisionID", SqlDbType.Int).Value = this._divisionID;
				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();
				// SingleResult tells the reader that only one result set is expected.
				dr = cmd.ExecuteReader(CommandBehavior.SingleResult);

				ListItemCollection items = new ListItemCollection();
				items.Add(new ListItem(string.Empty, string.Empty));
				while (dr.Read())
					items.Add(new ListItem(Convert.ToString(dr[textKey]), Convert.ToString(dr[valueKey])));
				dr.Close();

				// Cache.Add leaves an existing entry in place, so if two requests miss at the same
				// time the first stored collection stays.
				Cache.Add(cacheKey + this._divisionID, items, null, DateTime.Now.AddSeconds(60), TimeSpan.Zero, CacheItemPriority.Normal, null);
				return items;
			}
			finally
			{
				// Closing an already closed reader does nothing, and this call also covers
				// exceptions thrown while reading.
				if (dr != null) dr.Close();
			}
		}

		/// <summary>
		/// Runs after OnInit and before the button Click handlers. The rows rebuilt here from the
		/// posted form are therefore what SubmitButton_Click saves, and CheckAuthorization's
		/// results are in place when the handlers test them.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			if (Request.Form[this.CancelButton.UniqueID] != null)
				return;

			// Without a numeric UserID the page is in add mode: every "Edit" in the title becomes
			// "Add", and delete is hidden.
			if (!Utility.IsInt(Request.QueryString["UserID"]))
			{
				this.LanraZoPage.PageTitle = this.LanraZoPage.PageTitle.Replace("Edit", "Add");
				this.DeleteButton.Visible = false;
			}
			
			this.DivisionID.Value = _divisionID.ToString();

			if (IsPostBack)
			{
				// On postback each list comes from the form rather than the database, so the rows
				// shown are the ones last submitted. Binding also sets the counters and the "has"
				// flags.
				this._phoneNumberDataTable.Initialize(Request.Form);
				this.BindPhoneNumbers();

				this.GetLocations();
				this.LocationRepeater.DataSource = this._selectedLocations;
				this.LocationRepeater.DataBind();

				this.GetJobTitles();
				this.JobTitleRepeater.DataSource = this._selectedJobTitles;
				this.JobTitleRepeater.DataBind();

				this._orgUnitDataTable.Initialize(Request.Form);
				this.BindOrgUnits();
			}

			this.CheckAuthorization();

			// The password field appears only for editors whose authority reaches the
			// AuthorityRequiredToEditPassword setting, and the username class token is removed
			// when it does.
			if (this.CanUserSavePassword())
			{
				this.PasswordPlaceHolder.Visible = true;
				this.UserNameTextBox.CssClass = (" " + this.UserNameTextBox.CssClass + " ").Replace(" username ", "").Trim();
			}
			else
				this.PasswordPlaceHolder.Visible = false;

            // When blank user names are not allowed, the required class is appended. Otherwise the
            // required-field validator is turned off for every editor.
            if (!Convert.ToBoolean(this.LanraZoControlConfig.Settings["AllowBlankUserNames"]))
                this.UserNameTextBox.CssClass = this.UserNameTextBox.CssClass.Length == 0 ? "required" : this.UserNameTextBox.CssClass + " required";
            else
                this.UserNameRequiredFieldValidator.Enabled = false;
		}

		/// <summary>
		/// PhoneNumberRepeater_ItemCreated sets the "has" flags during DataBind, so the
		/// placeholders must be toggled after it. An empty table leaves all three "does not have"
		/// placeholders visible.
		/// </summary>
		private void BindPhoneNumbers()
		{
			// Bind phone numbers repeater.
			this.PhoneNumberRepeater.DataSource = this._phoneNumberDataTable;
			this.PhoneNumberRepeater.DataBind();

			// Toggle place holder visibility.
			this.UserDoesNotHaveAnyPhoneNumbersPlaceHolder.Visible = !this._hasPhoneNumbers;
			this.UserDoesNotHaveTTYNumberPlaceHolder.Visible = !this._hasTTYNumber;
			this.UserDoesNotHaveFaxNumberPlaceHolder.Visible = !this._hasFaxNumber;
		}

		/// <summary>
		/// Org units follow the same pattern: an empty table leaves the no-org-unit placeholder
		/// visible.
		/// </summary>
		private void BindOrgUnits()
		{
			// Bind org unit repeater.
			this.OrgUnitRepeater.DataSource = this._orgUnitDataTable;
			this.OrgUnitRepeater.DataBind();

			// Toggle place holder visibility.
			this.UserDoesNotHaveAnOrgUnitPlaceHolder.Visible = !this._hasOrgUnits;
		}

		/// <summary>
		/// Gives the row number for the extra TTY row that follows the bound phone rows. It is 2
		/// when there are no phones and otherwise the next number after the last row, so 3 phones
		/// give 4. It is meaningful only after PhoneNumberRepeater is bound.
		/// </summary>
		protected int UserDoesNotHaveTTYPhoneNumberCounter
		{
			get
			{
				if (!this._hasPhoneNumbers)
					return 2;
				else
					return this.PhoneNumberCounter + 1;
			}
		}

		/// <summary>
		/// Gives the row number for the extra fax row, one past the TTY row when that row is
		/// needed. No phones gives 3, 2 phones without a TTY give 4 (the TTY row is 3), and 2
		/// phones including a TTY give 3.
		/// </summary>
		protected int UserDoesNotHaveFaxPhoneNumberCounter
		{
			get
			{
				if (!this._hasPhoneNumbers)
					return 3;
				else if (!this._hasTTYNumber)
					return this.PhoneNumberCounter + 2;
				else
					return this.PhoneNumberCounter + 1;
			}
		}

		/// <summary>
		/// Reads the dbo.GetStaffDirectoryUserInformation result sets in a fixed order: the user
		/// row, job title IDs, org units, location IDs, then phone numbers. The NextResult calls
		/// must match that order. If no user row comes back, nothing is filled.
		/// </summary>
		private void GetUserInformation()
		{
			SqlDataReader dr = null;
			try
			{
				SqlCommand cmd = DatabaseConnection.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "dbo.GetStaffDirectoryUserInformation";
				cmd.Parameters.Clear();
				cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["UserID"]);
				cmd.Parameters.Add("@ShowAllPhoneNumbers", SqlDbType.Bit).Value = true;
				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();
				dr = cmd.ExecuteReader();
				if (dr.Read())
				{
					this.UserNameTextBox.Text = (string)dr["UserName"];
					this.OriginalUserNameHiddenValue.Value = this.UserNameTextBox.Text;
					this.FirstNameTextBox.Text = (string)dr["FirstName"];
					this.MiddleInitialTextBox.Text = (string)dr["MiddleInitial"];
					this.LastNameTextBox.Text = (string)dr["LastName"];
					// FindByValue needs the stored employee type and authority to exist among the
					// list items.
					this.EmployeeTypeDropDownList.Items.FindByValue(dr["EmployeeType"].ToString()).Selected = true;
					this.AuthorityIDDropDownList.Items.FindByValue(dr["AuthorityID"].ToString()).Selected = true;
					// The division comes from the record, so the choice lists loaded below belong
					// to the edited user's division.
					this._divisionID = Convert.ToInt32(dr["DivisionID"]);
					this.DivisionID.Value = this._divisionID.ToString();
					this.CommentsTextBox.Text = (string)dr["Comments"];
					this.PasswordTextBox.Text = (string)dr["Password"];

					// Get user job titles;
					dr.NextResult();
					this._selectedJobTitles = new ArrayList();
					while (dr.Read())
						this._selectedJobTitles.Add(dr["JobTitleID"].ToString());
					if(this._selectedJobTitles.Count == 0) 
						this._selectedJobTitles.Add("");

					// Get user org units.
					dr.NextResult();
					// Org units and phone numbers fill their tables straight from the current
					// result set, and binding then sets their counters and flags.
					this._orgUnitDataTable.Initialize(dr);
					this.BindOrgUnits();

					// Get user locations.
					dr.NextResult();
					this._selectedLocations = new ArrayList();
					while (dr.Read())
						this._selectedLocations.Add(dr["LocationID"].ToString());
					if(this._selectedLocations.Count == 0) 
						this._selectedLocations.Add("");

					// Get user phone numbers.
					dr.NextResult();
					this._phoneNumberDataTable.Initialize(dr);
					this.BindPhoneNumbers();
				}
			}
			finally
			{
				if (dr != null) dr.Close();
			}

			// Loaded only after the reader is closed, because a second command on the same
			// connection generally cannot run while a reader is open on it.
			this._locationListItemCollection = this.GetDropDownListGroupItems("Locations", "LocationID", "Name", "SELECT dbo.Location.LocationID, dbo.Location.Name FROM dbo.Location WHERE dbo.Location.DivisionID = @DivisionID ORDER BY dbo.Location.Name ASC");
			this._jobTitleListItemCollection = this.GetDropDownListGroupItems("JobTitles", "JobTitleID", "Name", "SELECT dbo.JobTitle.JobTitleID, dbo.JobTitle.Name FROM dbo.JobTitle WHERE dbo.JobTitle.DivisionID = @DivisionID ORDER BY dbo.JobTitle.Name ASC");

			this.LocationRepeater.DataSource = this._selectedLocations;
			this.LocationRepeater.DataBind();
			this.JobTitleRepeater.DataSource = this._selectedJobTitles;
			this.JobTitleRepeater.DataBind();
		}

		/// <summary>
		/// Saves the staff information to the database.
		/// </summary>
		private void SubmitButton_Click(object sender, EventArgs e)
		{
			// Nothing is saved for a user whom the authorization check turned away.
			if (!this.CanEditUserPlaceHolder.Visible)
				return;

			// Make sure everything on the form is valid before saving to the database.
			this.Page.Validate();
			if (!this.Page.IsValid)
			{
				this.PageErrors.FillErrors();
				return;
			}

			SqlCommand cmd = DatabaseConnection.CreateCommand();
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.CommandText = "dbo.SaveStaff";
			cmd.Parameters.Clear();
			// Sent as NULL in add mode and read back after execution, so the redirect uses
			// whatever ID the procedure returns.
			SqlParameter userIDParameter = cmd.Parameters.Add("@UserID", SqlDbType.Int);
			userIDParameter.Direction = ParameterDirection.InputOutput;
			userIDParameter.Value = Utility.IsInt(Request.QueryString["UserID"]) ? (object)Convert.ToInt32(Request.QueryString["UserID"]) : System.Convert.DBNull;
			cmd.Parameters.Add("@AllowBlankUserNames", SqlDbType.Bit).Value = Convert.ToBoolean(base.LanraZoControlConfig.Settings["AllowBlankUserNames"]);
			// User names are stored trimmed and lower-cased, so "ABC " is saved as "abc".
			cmd.Parameters.Add("@UserName", SqlDbType.NVarChar, 50).Value = this.UserNameTextBox.Text.Trim().ToLower();
			cmd.Parameters.Add("@Password", SqlDbType.NVarChar, 50).Value = this.PasswordTextBox.Text.Trim();
			// The password is always sent, but @ShouldSavePassword carries the same check that
			// decided whether its field was shown.
			cmd.Parameters.Add("@ShouldSavePassword", SqlDbType.Bit).Value = this.CanUserSavePassword();
			cmd.Parameters.Add("@FirstName", SqlDbType.NVarChar, 50).Value = this.FirstNameTextBox.Text.Trim();
			cmd.Parameters.Add("@MiddleInitial", SqlDbType.NVarChar, 1).Value = this.MiddleInitialTextBox.Text.Trim();
			cmd.Parameters.Add("@LastName", SqlDbType.NVarChar, 50).Value = this.LastNameTextBox.Text.Trim();
			cmd.Parameters.Add("@AuthorityID", SqlDbType.Int).Value = Convert.ToInt32(this.AuthorityIDDropDownList.SelectedItem.Value);
			cmd.Parameters.Add("@DivisionID", SqlDbType.Int).Value = Convert.ToInt32(this._divisionID);
			cmd.Parameters.Add("@EmployeeType", SqlDbType.NVarChar, 50).Value = this.EmployeeTypeDropDownList.SelectedItem.Value;
			cmd.Parameters.Add("@Comments", SqlDbType.Text).Value = this.CommentsTextBox.Text.Trim();

			
			// Sends the posted selections from GetJobTitles joined without duplicates. A lone
			// blank row becomes an empty string.
			cmd.Parameters.Add("@JobTitleIDs", SqlDbType.NVarChar, 8000).Value = this.GetCSVFromList(this._selectedJobTitles);
			cmd.Parameters.Add("@SaveJobTitles", SqlDbType.Bit).Value = this._canEditJobTitles;

			cmd.Parameters.Add("@LocationIDs", SqlDbType.NVarChar, 8000).Value = this.GetCSVFromList(this._selectedLocations);

			// Remove doubles.
			this._orgUnitDataTable.RemoveDuplicateRows((RequestFormDataColumn)this._orgUnitDataTable.Columns["OrgUnitID"]);
			// After duplicates by OrgUnitID are removed, the IDs go out as one comma-separated
			// string.
			cmd.Parameters.Add("@OrgUnitIDs", SqlDbType.NVarChar, 8000).Value = this._orgUnitDataTable.GetCSV(false, (RequestFormDataColumn)this._orgUnitDataTable.Columns["OrgUnitID"]);
			cmd.Parameters.Add("@SaveOrgUnits", SqlDbType.Bit).Value = this._canEditOrgUnits;

			// Remove doubles.
			this._phoneNumberDataTable.RemoveDuplicateRows((RequestFormDataColumn)this._phoneNumberDataTable.Columns["PhoneNumber"], (RequestFormDataColumn)this._phoneNumberDataTable.Columns["Extension"], (RequestFormDataColumn)this._phoneNumberDataTable.Columns["PhoneType"]);

			// Strip out non-digit characters on the frontend. Later this could be possibly refactored
			// into the stored procedure, but it doesn't seem necessary at this point.
			foreach(DataRow dr in this._phoneNumberDataTable.Rows)
				dr["PhoneNumber"] = Regex.Replace(dr["PhoneNumber"].ToString(), @"\D", string.Empty);

			// Phone numbers hold only digits at this point, so "(12) 34-56" becomes "123456".
			// GetXML then turns the rows into a single text parameter.
			cmd.Parameters.Add("@PhoneNumberXML", SqlDbType.Text).Value = this._phoneNumberDataTable.GetXML("root", "phone", "rank");

			SqlParameter isUserNameUniqueParameter = cmd.Parameters.Add("@IsUserNameUnique", SqlDbType.Bit);
			isUserNameUniqueParameter.Direction = ParameterDirection.Output;
			if (DatabaseConnection.State == ConnectionState.Closed) DatabaseConnection.Open();
			cmd.ExecuteNonQuery();

			// The procedure reports a taken user name. The custom validator is failed here so its
			// message shows and the page stays on the form.
			if (!((bool)isUserNameUniqueParameter.Value))
			{
				this.UserNameInUseCustomValidator.IsValid = false;
				this.PageErrors.FillErrors();
				return;
			}

			this.RedirectToViewStaff((int)userIDParameter.Value);
		}

		/// <summary>
		/// Drops duplicates while keeping first occurrences in order, then joins with commas:
		/// ["4","9","4"] gives "4,9", and an empty list gives an empty string. Every item must be a
		/// string.
		/// </summary>
		private string GetCSVFromList(IList list)
		{
			IList arrayList = new ArrayList();
			foreach(string s in list)
				if (!arrayList.Contains(s)) arrayList.Add(s);

			StringBuilder csv = new StringBuilder();
			for (int i = 0; i < arrayList.Count; i++)
				if (i == 0)
					csv.Append((string)arrayList[i]);
				else
					csv.Append("," + (string)arrayList[i]);

			return csv.ToString();
		}

		/// <summary>
		/// Deletes the staff members information in in the database.
		/// </summary>
		private void DeleteButton_Click(object sender, EventArgs e)
		{
			// Both flags come from CheckAuthorization in this request's OnLoad, which runs before
			// Click events. A refused or hidden delete therefore does nothing even if its postback
			// arrives.
			if (!this.CanEditUserPlaceHolder.Visible || !this.DeleteButton.Visible)
				return;

			SqlCommand cmd = DatabaseConnection.CreateCommand();
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.CommandText = "dbo.DeleteStaff";
			cmd.Parameters.Clear();
			cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["UserID"]);
			cmd.Parameters.Add("@DeletedByUserID", SqlDbType.Int).Value = this.LanraZoUser.UserID;
			if (DatabaseConnection.State == ConnectionState.Closed) DatabaseConnection.Open();
			cmd.ExecuteNonQuery();

			this.RedirectToSearchStaff();
		}

		/// <summary>
		/// Setup in OnInit and OnLoad was skipped for this postback, so this only leaves the page.
		/// </summary>
		private void CancelButton_Click(object sender, EventArgs e)
		{
			this.RedirectToSearchStaff();
		}

		private void RedirectToSearchStaff()
		{
			Response.Redirect(this.LanraZoPage.GetUrl("StaffDirectory", "SearchStaff", false));
		}

		private void RedirectToViewStaff(int userID)
		{
			Response.Redirect(this.LanraZoPage.GetUrl("StaffDirectory", "ViewStaff", false) + "&userid=" + userID);
		}

		/// <summary>
		/// Public so the markup can number rows while binding; the ItemCreated handlers advance
		/// these counters.
		/// </summary>
		public int PhoneNumberCounter
		{
			get { return _phoneNumberCounter; }
			set { _phoneNumberCounter = value; }
		}

        public int OrgUnitCounter
		{
			get { return _orgUnitCounter; }
			set { _orgUnitCounter = value; }
		}

		public int LocationCounter
		{
			get { return _locationCounter; }
			set { _locationCounter = value; }
		}

		public int JobTitleCounter
		{
			get { return _jobTitleCounter; }
			set { _jobTitleCounter = value; }
		}

		/// <summary>
		/// ItemCreated also fires for headers, footers and separators, so only Item and
		/// AlternatingItem rows are counted. The row's data is a DataRowView, and its PhoneType is
		/// compared lower-cased, so "TTY" and "Tty" both set the TTY flag.
		/// </summary>
		private void PhoneNumberRepeater_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			if ((e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem))
            {
                this.PhoneNumberCounter++;

                // Add the type to the checklists.
                string type = ((DataRowView)e.Item.DataItem)["PhoneType"].ToString();
                if (type.ToLower() == "tty")
                    this._hasTTYNumber = true;
                else if (type.ToLower() == "fax")
                    this._hasFaxNumber = true;

                // Add to the check list.
                this._hasPhoneNumbers = true;
            }
		}

		/// <summary>
		/// Counts org unit rows, and any row means the user has an org unit.
		/// </summary>
		private void OrgUnitRepeater_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			if ((e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem))
			{
				this.OrgUnitCounter++;
				this._hasOrgUnits = true;
			}
		}

		/// <summary>
		/// The location and job title counters drive CurrentLocationValue and CurrentJobTitleValue.
		/// </summary>
		private void LocationRepeater_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			if ((e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem))
                this.LocationCounter++;
		}

		private void JobTitleRepeater_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			if ((e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem))
                this.JobTitleCounter++;
		}

		/// <summary>
		/// Returns the list loaded in OnInit or GetUserInformation, or null before either has run.
		/// </summary>
		protected ListItemCollection GetLocationsForDivision()
		{
			return this._locationListItemCollection;
		}

		protected ListItemCollection GetJobTitlesForDivision()
		{
			return this._jobTitleListItemCollection;
		}

		/// <summary>
		/// Valid only while a location row is being bound. ItemCreated has just counted the row, so
		/// the second row reads index 1 of _selectedLocations.
		/// </summary>
		protected string CurrentLocationValue()
		{
			return this._selectedLocations[this.LocationCounter - 1].ToString();
		}

		protected string CurrentJobTitleValue()
		{
			return this._selectedJobTitles[this.JobTitleCounter - 1].ToString();
		}

		/// <summary>
		/// Collects the values of every posted field whose name begins with Location, keeping form
		/// order and skipping blanks and repeats. With nothing chosen, one blank entry is kept so a
		/// row still renders.
		/// </summary>
		private void GetLocations()
		{
			this._selectedLocations = new ArrayList();
			foreach (string key in Request.Form.AllKeys)
				if (key.StartsWith("Location") && Request.Form[key] != string.Empty && !this._selectedLocations.Contains(Request.Form[key]))
				{
					this._selectedLocations.Add(Request.Form[key]);
				}
			
			if(this._selectedLocations.Count == 0) 
				this._selectedLocations.Add("");
		}

		/// <summary>
		/// Follows the same rules as GetLocations, for fields whose name begins with JobTitle.
		/// </summary>
		private void GetJobTitles()
		{
			this._selectedJobTitles = new ArrayList();
			foreach (string key in Request.Form.AllKeys)
				if (key.StartsWith("JobTitle") && Request.Form[key] != string.Empty && !this._selectedJobTitles.Contains(Request.Form[key]))
				{
					this._selectedJobTitles.Add(Request.Form[key]);
				}
			
			if(this._selectedJobTitles.Count == 0) 
				this._selectedJobTitles.Add("");
		}

		/// <summary>
		/// Expects a string cell, and Utility.GetPhone does the formatting.
		/// </summary>
		protected string ConvertPhoneNumber(object data)
		{
			return Utility.GetPhone((string)data);
		}

		/// <summary>
		/// The first row gets no checkbox, so it is never posted as private. Later rows get a
		/// checkbox named PrivatePhoneNumber plus the row number, such as PrivatePhoneNumber2, and
		/// an unchecked box posts no value at all.
		/// </summary>
		protected string GetPrivatePhoneNumberCheckBoxHTML(bool isPrivate)
		{
            // Hide checkbox on first row, that should never be private.
			if (this.PhoneNumberCounter == 1)
                return string.Empty;

            return "<input type=\"checkbox\" id=\"PrivatePhoneNumber" + this.PhoneNumberCounter 
					+ "\" class=\"checkbox\" name=\"PrivatePhoneNumber" + this.PhoneNumberCounter + "\"" +
					(isPrivate ? " checked=\"checked\"" : string.Empty) 
					+ " title=\"Is Phone #" + this.PhoneNumberCounter + " Private?\" />";
		}

		private bool CanUserSavePassword()
		{
			return StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(
				base.LanraZoUser, 
				base.LanraZoSiteConfig) >= Utility.GetInt(this.LanraZoControlConfig.GetSetting("AuthorityRequiredToEditPassword"));
		}
	}
}
