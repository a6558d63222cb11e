/*
 * Shows and edits one system request. On the first load it either reads the stored request named
 * by the RequestID query value or, for a new request, fills in the current user as requester and
 * the single member of the contact group as contact. Hidden fields carry the request ID, the
 * requester and contact IDs and the submit date across postbacks. Those values drive the status
 * label, the header, which controls show and whether the form is read-only. Save and Submit both
 * write through SaveRequest and then recompute that state, because click events run after OnLoad
 * has already computed it from the pre-save values; Delete and Done send the user back to the
 * search page.
 */
namespace LanraZo.Modules.DRSMISRequest
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.ComponentModel;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	using LanraZo.Code;
	using LanraZo.Code.Controls;
	using LanraZo.WebServices.GetUserInformation;

	public class EditSystemRequest : LanraZoBaseUserControl
	{
		protected TextBox RequestStatusTextBox;
		protected TextBox EntryDateTextBox;
		protected TextBox SubmitDateTextBox;
		protected TextBox ApprovedDateTextBox;
		protected TextBox RequesterTextBox;
		protected TextBox RequestTitleTextBox;
		protected TextBox RequestDescriptionTextArea;
		protected TextBox JustificationTextArea;
		protected ReadOnlyDropDownList RequestTypeDropDownList;
		protected TextBox RequestedCompletionDate;
		protected TextBox ContactTextBox;
		protected TextBox PriorityTextBox;
		protected Button SaveButton;
		protected Button SubmitButton;
		protected Button DeleteButton;
		protected Button DoneButton;
		/// <summary>
		/// The hidden fields below hold state read on every postback. RequestIDHiddenValue is empty
		/// for an unsaved request, and SubmitDateHiddenValue stays empty until the request is
		/// submitted; most visibility and read-only rules test only these two.
		/// </summary>
		protected HtmlInputHidden RequesterIDHiddenValue;
		protected HtmlInputHidden ContactIDHiddenValue;
		protected HtmlInputHidden RequestIDHiddenValue;
		protected HtmlInputHidden ShouldPrintRequestHiddenValue;
		protected HtmlInputHidden SubmitDateHiddenValue;

		protected PlaceHolder RequesterLookupPlaceHolder;
		protected PlaceHolder ContactLookupPlaceHolder;
		protected PlaceHolder ContactInformationPlaceHolder;
		protected PlaceHolder ShowPrintButtonPlaceHolder;

		/// <summary>
		/// The approval and MIS fields are filled from the database for every user, but SaveRequest
		/// sends them back only for admins.
		/// </summary>
		protected ReadOnlyDropDownList ApprovalDropDownList;
		protected TextBox ApprovalDateTextBox;
		protected TextBox MISConfirmationDateTextBox;
		protected TextBox MISTaskNumberTextBox;
		protected TextBox MISCompletionDateTextBox;

		private string _header;
		/// <summary>
		/// Name of the database whose stored procedures are called; every command text is built
		/// from this name, then ".dbo.", then the procedure name.
		/// </summary>
		private string _database = System.Configuration.ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"] ;
		/// <summary>
		/// Set in OnInit; true for members of either the contact group or the admin group. It lets
		/// the user keep editing, saving and deleting a request after it is submitted.
		/// </summary>
		private bool _isAdmin;


		override protected void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Determine who this user is...
			_isAdmin = LanraZoUser.IsInGroup(LanraZoSiteConfig.GetGroupID("DRSMISRequest", "DRSMISSystemRequestContact")) || LanraZoUser.IsInGroup(LanraZoSiteConfig.GetGroupID("DRSMISRequest", "DRSMISSystemRequestAdmin")) == true;

            // Handlers are wired in OnInit so they are in place before ASP.NET raises the postback
            // click events, which come after OnLoad.
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            this.SubmitButton.Click += new System.EventHandler(this.SubmitButton_Click);
            this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            this.DoneButton.Click += new System.EventHandler(this.DoneButton_Click);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			// See if we should grab the new Request ID...
			if (!IsPostBack && Utility.IsInt(Request.QueryString["RequestID"]))
				RequestIDHiddenValue.Value = Request.QueryString["RequestID"];

			// Only the system-request administrators and the request's own requester and contact may see it
			if (RequestIDHiddenValue.Value != string.Empty && !_isAdmin && !IsRequestOfUser(false))
				RedirectToHomePage();

			// The stored request is read only on the first request. On postbacks the controls keep
			// their posted values; reloading here would overwrite the user's edits before Save
			// runs.
			if (RequestIDHiddenValue.Value != string.Empty && !IsPostBack)
				// If we received a valid request ID on the query string, and we're initially
				//	loading the page, then get this request from the database
				GetRequestInformationFromDatabase();
			else if (RequestIDHiddenValue.Value == string.Empty && !IsPostBack)
			{
				// This is a new request.  Set default values.
				RequesterIDHiddenValue.Value = LanraZoUser.UserID.ToString();
				// The requester name is shown as first name, a space, then last name; SaveRequest
				// sends the ID in the hidden field, not this text.
				RequesterTextBox.Text = LanraZoUser.FirstName + " " + LanraZoUser.LastName;

				SetDefaultContactPerson();
			}

			ShouldPrintRequestHiddenValue.Value = string.Empty;
			// These run on every load, so a first load and a postback both leave the controls
			// matching the hidden state; Save and Submit run them again after writing.
			DetermineControlVisibility();
			SetRequestStatus();
			SetHeaderText();

			// Only a non-admin viewing a submitted request gets a locked form.
			if (ShouldRequestBeReadOnly())
				MakeRequestReadOnly();
		}

		/// <summary>
		/// Example: a non-admin opening submitted request #42 sees only the Done button and no
		/// lookups, and sees contact information only once an approved date is set. An admin on the
		/// same request sees Save, Delete, Done, the print placeholder and both lookups. A new
		/// request with no ID shows Save and Submit but neither Delete nor Done.
		/// </summary>
		private void DetermineControlVisibility()
		{
			ContactInformationPlaceHolder.Visible = ApprovedDateTextBox.Text != string.Empty || (SubmitDateHiddenValue.Value != string.Empty && _isAdmin == true);
			RequesterLookupPlaceHolder.Visible = SubmitDateHiddenValue.Value == string.Empty || _isAdmin == true;
			ContactLookupPlaceHolder.Visible = SubmitDateHiddenValue.Value == string.Empty || _isAdmin == true;
			ShowPrintButtonPlaceHolder.Visible = SubmitDateHiddenValue.Value != string.Empty && _isAdmin == true;
			SaveButton.Visible = SubmitDateHiddenValue.Value == string.Empty || _isAdmin == true;
			SubmitButton.Visible = SubmitDateHiddenValue.Value == string.Empty;
			DeleteButton.Visible = RequestIDHiddenValue.Value != string.Empty && (SubmitDateHiddenValue.Value == string.Empty || _isAdmin == true);
			DoneButton.Visible = RequestIDHiddenValue.Value != string.Empty;
		}

		/// <summary>
		/// Branches are tried in order and together cover every combination, so the text is always
		/// set. Example: a submitted request with a director approval date but no completion date
		/// gives "Approved", and any completion date gives "Completed". With no submit date the
		/// status is "Unsubmitted", whatever other dates are filled.
		/// </summary>
		private void SetRequestStatus()
		{
			if (SubmitDateHiddenValue.Value == string.Empty)
				RequestStatusTextBox.Text = "Unsubmitted";
			else if (SubmitDateHiddenValue.Value != string.Empty && ApprovedDateTextBox.Text == string.Empty && ApprovalDateTextBox.Text == string.Empty && MISCompletionDateTextBox.Text == string.Empty)
				RequestStatusTextBox.Text = "Submitted";
			else if ((ApprovedDateTextBox.Text != string.Empty || ApprovalDateTextBox.Text != string.Empty) && MISCompletionDateTextBox.Text == string.Empty)
				RequestStatusTextBox.Text = "Approved";
			else if (MISCompletionDateTextBox.Text != string.Empty)
				RequestStatusTextBox.Text = "Completed";
		}

		/// <summary>
		/// Uses the user returned for the contact group, which this code treats as holding one
		/// member, so every new request starts with that person as contact.
		/// </summary>
		private void SetDefaultContactPerson()
		{
			User defaultContactPerson = LanraZoUser.GetUserInformationFromSingleMemberGroup(LanraZoSiteConfig.GetGroupID("DRSMISRequest", "DRSMISSystemRequestContact"), DatabaseConnection);

			ContactIDHiddenValue.Value = defaultContactPerson.UserID.ToString();
			ContactTextBox.Text = defaultContactPerson.FirstName + " " + defaultContactPerson.LastName;
		}
		
		/// <summary>
		/// Only the first row returned is used; if there is none, every field keeps its current
		/// value. Dates are shown as short date strings in the current culture. A null date becomes
		/// an empty string, which the status and visibility rules read as not set.
		/// </summary>
		private void GetRequestInformationFromDatabase()
		{
			SqlDataReader dr = null;

			try
			{
				SqlCommand command = DatabaseConnection.CreateCommand();

				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _database + ".dbo.GetSystemRequest";
				command.Parameters.Clear();

				command.Parameters.Add("@SystemRequestID", SqlDbType.Int).Value = Convert.ToInt32(RequestIDHiddenValue.Value);
			
				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();

				dr = command.ExecuteReader();
			
				if (dr.Read())
				{
					EntryDateTextBox.Text = (Convert.IsDBNull(dr["EntryDate"])) ? string.Empty : Convert.ToDateTime(dr["EntryDate"]).ToShortDateString();
					SubmitDateTextBox.Text = (Convert.IsDBNull(dr["SubmitDate"])) ? string.Empty : Convert.ToDateTime(dr["SubmitDate"]).ToShortDateString();
					// DetermineControlVisibility, SetRequestStatus and ShouldRequestBeReadOnly
					// test this hidden copy, so it must be set here for a loaded request to show
					// as submitted.
					SubmitDateHiddenValue.Value = SubmitDateTextBox.Text;
					ApprovedDateTextBox.Text = (Convert.IsDBNull(dr["ApprovedDate"])) ? string.Empty : Convert.ToDateTime(dr["ApprovedDate"]).ToShortDateString();
					// FindByValue finds the item holding the stored value, and IndexOf turns that
					// item into the index to select.
					ApprovalDropDownList.SelectedIndex = ApprovalDropDownList.Items.IndexOf(ApprovalDropDownList.Items.FindByValue((string) dr["DirectorApproval"]));
					ApprovalDateTextBox.Text = (Convert.IsDBNull(dr["DirectorApprovalDate"])) ? string.Empty : Convert.ToDateTime(dr["DirectorApprovalDate"]).ToShortDateString();
					MISConfirmationDateTextBox.Text = (Convert.IsDBNull(dr["MISConfirmationDate"])) ? string.Empty : Convert.ToDateTime(dr["MISConfirmationDate"]).ToShortDateString();
					MISTaskNumberTextBox.Text = (string) dr["MISTaskNumber"];
					MISCompletionDateTextBox.Text = (Convert.IsDBNull(dr["MISCompletionDate"])) ? string.Empty : Convert.ToDateTime(dr["MISCompletionDate"]).ToShortDateString();
					PriorityTextBox.Text = (string) dr["Priority"];
					// IDs are kept as strings in hidden fields; SaveRequest parses them back, and
					// IsRequestOfUser compares them as strings.
					RequesterIDHiddenValue.Value = Convert.ToString(dr["RequesterID"]);
					RequesterTextBox.Text = (string) dr["RequesterName"];
					ContactIDHiddenValue.Value = Convert.ToString(dr["ContactID"]);
					ContactTextBox.Text = (string) dr["ContactName"];
					RequestTitleTextBox.Text = (string) dr["RequestTitle"];
					RequestDescriptionTextArea.Text = (string) dr["RequestDescription"];
					JustificationTextArea.Text = (string) dr["Justification"];
					RequestTypeDropDownList.SelectedIndex = RequestTypeDropDownList.Items.IndexOf(RequestTypeDropDownList.Items.FindByValue((string) dr["SystemRequestType"]));
					RequestedCompletionDate.Text = (Convert.IsDBNull(dr["RequestedCompletionDate"])) ? string.Empty : Convert.ToDateTime(dr["RequestedCompletionDate"]).ToShortDateString();
				}
			}
			finally
			{
				// The reader is closed even if a read or a conversion throws; the connection
				// itself is not closed here.
				if (dr != null)
					dr.Close();
			}
		}

		// Whether the user is the stored request's requester or contact (and, if asked, it is not submitted)
		private bool IsRequestOfUser(bool mustBeUnsubmitted)
		{
			// Reads the request again with the same procedure as
			// GetRequestInformationFromDatabase. OnLoad calls this with false to decide whether a
			// non-admin may view the request. DeleteButton_Click calls it with true, so a
			// non-admin can delete only an unsubmitted request of their own.
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.GetSystemRequest";
			command.Parameters.Add("@SystemRequestID", SqlDbType.Int).Value = Convert.ToInt32(RequestIDHiddenValue.Value);

			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			SqlDataReader dr = command.ExecuteReader();
			try
			{
				// Example: user 7 as contact on a request with a submit date gets true when
				// mustBeUnsubmitted is false and false when it is true. No returned row gives
				// false.
				return dr.Read() && (Convert.ToString(dr["RequesterID"]) == LanraZoUser.UserID.ToString() || Convert.ToString(dr["ContactID"]) == LanraZoUser.UserID.ToString())
					&& (!mustBeUnsubmitted || Convert.IsDBNull(dr["SubmitDate"]));
			}
			finally
			{
				dr.Close();
			}
		}

		/// <summary>
		/// Set by SetHeaderText after every load and every save.
		/// </summary>
		protected string Header
		{
			set { _header = value; }
			get { return _header; }
		}

		private void SaveButton_Click(object sender, System.EventArgs e)
		{
			// SaveRequest runs first so the request ID it returns is in place before the header
			// and the Delete and Done visibility are recomputed.
			SaveRequest(false);

			// Affects the display only. The entry date is not among the values SaveRequest sends,
			// so a blank box, as on a new request, just shows today's date.
			if (EntryDateTextBox.Text == string.Empty)
				EntryDateTextBox.Text = DateTime.Now.ToShortDateString();

			DetermineControlVisibility();
			SetRequestStatus();
			SetHeaderText();

			if (ShouldRequestBeReadOnly())
				MakeRequestReadOnly();
		}

		private void SubmitButton_Click(object sender, System.EventArgs e)
		{
			SaveRequest(true);

			if (EntryDateTextBox.Text == string.Empty)
				EntryDateTextBox.Text = DateTime.Now.ToShortDateString();

			// Setting the hidden submit date here moves the page into the submitted state for the
			// recomputation below: Submit hides, the status reads "Submitted", and for non-admins
			// the form turns read-only. A request that already has a submit date keeps that date.
			if (SubmitDateHiddenValue.Value == string.Empty)
			{
				SubmitDateHiddenValue.Value = DateTime.Now.ToShortDateString();
				SubmitDateTextBox.Text = DateTime.Now.ToShortDateString();
			}

			DetermineControlVisibility();
			SetRequestStatus();
			SetHeaderText();

			if (ShouldRequestBeReadOnly())
				MakeRequestReadOnly();
		}

		private void SaveRequest(bool wasRequestSubmitted)
		{
			SqlCommand command = DatabaseConnection.CreateCommand();
			
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.SaveSystemRequest";
			command.Parameters.Clear();

			SqlParameter requestIDParameter = command.Parameters.Add("@SystemRequestID", SqlDbType.Int);
			requestIDParameter.Direction = ParameterDirection.InputOutput;
			// The request ID goes both ways. An empty or non-integer hidden value is sent as null,
			// and after the call the procedure's output value is written back to the hidden field.
			// A new request therefore gets its ID on its first save, and later saves pass that
			// same ID.
			requestIDParameter.Value = (Utility.IsInt(RequestIDHiddenValue.Value)) ? (object) Convert.ToInt32(RequestIDHiddenValue.Value) : (object) DBNull.Value;
			// Requester and contact IDs that do not parse as integers are sent as null. Likewise,
			// any date text that fails Utility.IsSqlDate is sent as null rather than rejected.
			command.Parameters.Add("@RequesterID", SqlDbType.Int).Value = (Utility.IsInt(RequesterIDHiddenValue.Value)) ? (object) Convert.ToInt32(RequesterIDHiddenValue.Value) : (object) DBNull.Value;
			command.Parameters.Add("@ContactID", SqlDbType.Int).Value = (Utility.IsInt(ContactIDHiddenValue.Value)) ? (object)Convert.ToInt32(ContactIDHiddenValue.Value) : (object)DBNull.Value;
			command.Parameters.Add("@RequestTitle", SqlDbType.NVarChar, 100).Value = RequestTitleTextBox.Text.Trim();
			command.Parameters.Add("@RequestDescription", SqlDbType.NVarChar).Value = RequestDescriptionTextArea.Text.Trim();
			command.Parameters.Add("@Justification", SqlDbType.NVarChar).Value = JustificationTextArea.Text.Trim();
			command.Parameters.Add("@SystemRequestType", SqlDbType.NVarChar, 30).Value = RequestTypeDropDownList.SelectedItem.Value;
			command.Parameters.Add("@RequestedCompletionDate", SqlDbType.DateTime).Value = (Utility.IsSqlDate(RequestedCompletionDate.Text)) ? (object) Convert.ToDateTime(RequestedCompletionDate.Text) : (object) DBNull.Value;
			command.Parameters.Add("@WasRequestSubmitted", SqlDbType.Bit).Value = wasRequestSubmitted;

			// The approval, MIS and priority parameters are added only for admins, so a non-admin
			// save does not pass them at all.
			if (_isAdmin)
			{
				command.Parameters.Add("@ApprovedDate", SqlDbType.DateTime).Value = (Utility.IsSqlDate(ApprovedDateTextBox.Text)) ? (object) Convert.ToDateTime(ApprovedDateTextBox.Text) : (object) DBNull.Value;
				command.Parameters.Add("@DirectorApproval", SqlDbType.NVarChar, 30).Value = ApprovalDropDownList.SelectedItem.Value;
				command.Parameters.Add("@DirectorApprovalDate", SqlDbType.DateTime).Value = (Utility.IsSqlDate(ApprovalDateTextBox.Text)) ? (object) Convert.ToDateTime(ApprovalDateTextBox.Text) : (object) DBNull.Value;
				command.Parameters.Add("@MISConfirmationDate", SqlDbType.DateTime).Value = (Utility.IsSqlDate(MISConfirmationDateTextBox.Text)) ? (object) Convert.ToDateTime(MISConfirmationDateTextBox.Text) : (object) DBNull.Value;
				command.Parameters.Add("@MISTaskNumber", SqlDbType.NVarChar, 30).Value = MISTaskNumberTextBox.Text.Trim();
				command.Parameters.Add("@MISCompletionDate", SqlDbType.DateTime).Value = (Utility.IsSqlDate(MISCompletionDateTextBox.Text)) ? (object) Convert.ToDateTime(MISCompletionDateTextBox.Text) : (object) DBNull.Value;
				command.Parameters.Add("@Priority", SqlDbType.NVarChar, 20).Value = PriorityTextBox.Text.Trim();
			}

			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			command.ExecuteNonQuery();

			// Output parameter values are filled in only once ExecuteNonQuery has run, so this
			// read must come after it.
			RequestIDHiddenValue.Value = Convert.ToString(requestIDParameter.Value);
		}

		private void DeleteButton_Click(object sender, System.EventArgs e)
		{
			// A non-admin may delete only a request they are requester or contact of and that has
			// no submit date. Otherwise the handler returns and the page renders unchanged.
			if (!_isAdmin && !IsRequestOfUser(true))
				return;

			SqlCommand command = DatabaseConnection.CreateCommand();

			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.DeleteSystemRequest";
			command.Parameters.Clear();
			
			command.Parameters.Add("@SystemRequestID", SqlDbType.Int).Value = Convert.ToInt32(RequestIDHiddenValue.Value);
			
			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			command.ExecuteNonQuery();

			RedirectToHomePage();
		}

		private void DoneButton_Click(object sender, System.EventArgs e)
		{
			RedirectToHomePage();
		}

		/// <summary>
		/// Response.Redirect with only a URL ends the current response, so when OnLoad calls this,
		/// the rest of OnLoad does not run.
		/// </summary>
		private void RedirectToHomePage()
		{
			// Direct the user back to the main Request screen
			Response.Redirect(LanraZoPage.GetUrl("DRSMISRequest", "SystemRequestSearch", false));
		}

		/// <summary>
		/// Admins are never locked out.
		/// </summary>
		private bool ShouldRequestBeReadOnly()
		{
			// If submitted, and not an admin...then the request should be read-only...
			return SubmitDateHiddenValue.Value != string.Empty && !_isAdmin;
		}

		/// <summary>
		/// The requester and contact text boxes are not in this list; DetermineControlVisibility
		/// hides their lookups instead. Each listed box gets "readonly" added to its CSS class: for
		/// example, "wide" becomes "wide readonly", and an empty class becomes just "readonly".
		/// </summary>
		private void MakeRequestReadOnly()
		{
			ApprovalDropDownList.ReadOnly = true;
			RequestTypeDropDownList.ReadOnly = true;

			TextBox[] textBoxes = new TextBox[] {ApprovalDateTextBox, MISConfirmationDateTextBox, MISTaskNumberTextBox, MISCompletionDateTextBox, PriorityTextBox, RequestTitleTextBox, RequestDescriptionTextArea, JustificationTextArea, RequestedCompletionDate};

			foreach (TextBox textBox in textBoxes)
			{
				textBox.ReadOnly = true;
				textBox.CssClass = (textBox.CssClass.Length == 0) ? "readonly" : textBox.CssClass + " readonly";
			}
		}

		private void SetHeaderText()
		{
			// Example: ID "42" gives "Edit MIS System Request #42", and an empty ID gives "Add New
			// System Request".
			Header = (RequestIDHiddenValue.Value != string.Empty) ? "Edit MIS System Request #" + RequestIDHiddenValue.Value : "Add New System Request";
		}
	}
}
