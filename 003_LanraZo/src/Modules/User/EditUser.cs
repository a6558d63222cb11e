/*
 * Loads one user's profile into an edit form, saves it as a new or updated user, or deletes it,
 * all through stored procedures on the shared DatabaseConnection. OnInit sends anyone outside the
 * User module's UserMaintenanceAdmin group back to page.aspx, then wires the three button
 * handlers. OnLoad decides between add and edit by whether the UserID query value is an integer,
 * and fills the form from the database only on the first request. SubmitButton_Click validates the
 * form and sends every field, plus the configuration flags, to dbo.SaveUser. It then either shows
 * a user-name-in-use error or redirects to the view page with the returned ID, while Delete and
 * Cancel both end by redirecting to the user search page.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace LanraZo.Modules.User {
	public class EditUser : LanraZoBaseUserControl {
		#region Private Declarations

		#region Page Controls

		protected PlaceHolder CannotEditUserPlaceHolder;
		protected PlaceHolder LoginToEditPlaceHolder;
		protected PlaceHolder NotAuthorizedToEditPlaceHolder;
		protected PlaceHolder CanEditUserPlaceHolder;
		protected LanraZo.Modules.Error.PageErrors PageErrors;
		
		protected TextBox UserNameTextBox;
		protected HtmlInputHidden OriginalUserNameHiddenValue;
		protected CustomValidator UserNameInUseCustomValidator;
		protected CustomValidator PhoneIsInvalidCustomValidator;
		protected RequiredFieldValidator UserNameRequiredFieldValidator;
		protected TextBox FirstNameTextBox;
		protected TextBox MiddleInitialTextBox;
		protected TextBox LastNameTextBox;
		protected TextBox ContextTextBox;
		protected TextBox PhoneTextBox;
		protected TextBox PhoneExtensionTextBox;
		protected DropDownList PhoneTypeDropDownList;
		protected TextBox EmailTextBox;
		protected Button SubmitButton;
		protected Button DeleteButton;
		protected Button CancelButton;
		protected PlaceHolder PasswordPlaceHolder;
		protected TextBox PasswordTextBox;

		#endregion

		private int _userID;
 
		#endregion

		#region Web Form Designer generated code

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			// The group check runs on every request before any handler is attached, and
			// Response.Redirect ends the response, so a non-member never reaches the submit,
			// delete or cancel code.
			if (!this.LanraZoUser.IsInGroup(this.LanraZoSiteConfig.GetGroupID("User","UserMaintenanceAdmin")))
				Response.Redirect("page.aspx");			
			
			SubmitButton.Click += new EventHandler(SubmitButton_Click);
			DeleteButton.Click += new EventHandler(DeleteButton_Click);
			CancelButton.Click += new EventHandler(CancelButton_Click);
		}

		#endregion

		#region Page Events

		/// <summary>
		/// The order matters: a cancel postback leaves at once, then the add or edit mode is set,
		/// then the form is filled, and last the blank-user-name setting adjusts the user name
		/// field.
		/// </summary>
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			// If this is a cancel button post back, we don't have to load anything
			if (Request.Form[CancelButton.UniqueID] != null)
				return;

			// Determine whether or not this is an add or an edit
			if (!Utility.IsInt(Request.QueryString["UserID"])) {
				// A missing or non-integer UserID means add mode, so a title such as "Edit User"
				// becomes "Add User", and Delete is hidden because there is no stored user to
				// remove.
				this.LanraZoPage.PageTitle = this.LanraZoPage.PageTitle.Replace("Edit", "Add");
				DeleteButton.Visible = false;
			}

			// Filling only on the first request keeps values typed before a postback from being
			// overwritten by the stored ones.
			if (!Page.IsPostBack)
				GetUserInformation();

			// If blank names are not allowed, the "required" class is appended, so an empty class
			// becomes "required" and "wide" becomes "wide required". Otherwise the required
			// validator is switched off so an empty name can pass.
			if (! System.Convert.ToBoolean(this.LanraZoControlConfig.Settings["AllowBlankUserNames"]))
				UserNameTextBox.CssClass = (UserNameTextBox.CssClass.Length == 0) ? "required" : UserNameTextBox.CssClass + " required";					
			else
				UserNameRequiredFieldValidator.Enabled = false;
		}

		#endregion

		#region User Information

		/// <summary>
		/// Reads a single user through output parameters rather than a result set, so each output
		/// is sized to fit its field.
		/// </summary>
		private void GetUserInformation() {
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.GetUserInformation";

			command.Parameters.Clear();
			// Convert.ToInt32 of a missing query value gives 0.
			command.Parameters.Add("@UserID", SqlDbType.Int).Value = System.Convert.ToInt32(Request.QueryString["UserID"]);
			command.Parameters.Add("@GetAuthoritiesAndGroupsForUser", SqlDbType.Bit).Value = false;

			SqlParameter userNameParameter = command.Parameters.Add("@UserName", SqlDbType.NVarChar, 50);
			userNameParameter.Direction = ParameterDirection.Output;
			SqlParameter contextParameter = command.Parameters.Add("@Context", SqlDbType.NVarChar, 255);
			contextParameter.Direction = ParameterDirection.Output;
			SqlParameter firstNameParameter = command.Parameters.Add("@FirstName", SqlDbType.NVarChar, 50);
			firstNameParameter.Direction = ParameterDirection.Output;
			SqlParameter middleInitialParameter = command.Parameters.Add("@MiddleInitial", SqlDbType.NVarChar, 1);
			middleInitialParameter.Direction = ParameterDirection.Output;
			SqlParameter lastNameParameter = command.Parameters.Add("@LastName", SqlDbType.NVarChar, 50);
			lastNameParameter.Direction = ParameterDirection.Output;
			SqlParameter phoneParameter = command.Parameters.Add("@Phone", SqlDbType.NVarChar, 10);
			phoneParameter.Direction = ParameterDirection.Output;
			SqlParameter phoneExtensionParameter = command.Parameters.Add("@PhoneExtension", SqlDbType.NVarChar, 20);
			phoneExtensionParameter.Direction = ParameterDirection.Output;
			SqlParameter phoneTypeParameter = command.Parameters.Add("@PhoneType", SqlDbType.NVarChar, 20);
			phoneTypeParameter.Direction = ParameterDirection.Output;
			SqlParameter emailParameter = command.Parameters.Add("@Email", SqlDbType.NVarChar, 100);
			emailParameter.Direction = ParameterDirection.Output;	
			//Adding the password parameter
			SqlParameter passwordParameter = command.Parameters.Add("@Password", SqlDbType.NVarChar, 50);
			passwordParameter.Direction = ParameterDirection.Output;

			// The connection is opened only if it is closed and is not closed here, so it stays
			// available to the rest of the request.
			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			command.ExecuteNonQuery();

			// Output values are read only after ExecuteNonQuery. A DBNull output turns into an
			// empty string through ToString, so missing fields show as blank boxes.
			UserNameTextBox.Text = userNameParameter.Value.ToString();
			PasswordTextBox.Text = passwordParameter.Value.ToString();
			ContextTextBox.Text = contextParameter.Value.ToString();
			FirstNameTextBox.Text = firstNameParameter.Value.ToString();
			MiddleInitialTextBox.Text = middleInitialParameter.Value.ToString();
			LastNameTextBox.Text = lastNameParameter.Value.ToString();
			// The stored phone is shown through Utility.GetPhone, while the save path passes the
			// box through Utility.GetPhoneDigits.
			PhoneTextBox.Text = Utility.GetPhone(phoneParameter.Value.ToString());
			PhoneExtensionTextBox.Text = phoneExtensionParameter.Value.ToString();
			// Utility.GetValue picks the list value to select from the stored phone type.
			PhoneTypeDropDownList.SelectedValue = Utility.GetValue(PhoneTypeDropDownList, phoneTypeParameter.Value);
			EmailTextBox.Text = emailParameter.Value.ToString();
		}

		#endregion

		#region SubmitButton Events

		private void SubmitButton_Click(object sender, EventArgs e) {
			Page.Validate();

			// This runs after Page.Validate, because Validate would reset the custom validator's
			// state. Page.IsValid below then includes the phone check.
			PhoneIsInvalidCustomValidator.IsValid = Utility.IsPhone(PhoneTextBox.Text);

			if (!Page.IsValid) {
				PageErrors.FillErrors();
				return;
			}
			else {
				SqlCommand dataCommand = DatabaseConnection.CreateCommand();
				dataCommand.CommandType = CommandType.StoredProcedure;
				dataCommand.CommandText = "dbo.SaveUser";

				dataCommand.Parameters.Clear();
				SqlParameter outputUserIDParameter = dataCommand.Parameters.Add("@UserID", SqlDbType.Int);
				outputUserIDParameter.Direction = ParameterDirection.InputOutput;
				// On edit this carries the existing ID and on add it carries DBNull. Because it is
				// InputOutput, the procedure hands back the ID that is used for the redirect.
				outputUserIDParameter.Value = Utility.IsInt(Request.QueryString["UserID"]) ? System.Convert.ToInt32(Request.QueryString["UserID"]) : System.Convert.DBNull;
				//Adding the  allowblank username parameter
				dataCommand.Parameters.Add("@AllowBlankUserNames", SqlDbType.Bit).Value
					= System.Convert.ToBoolean(this.LanraZoControlConfig.Settings["AllowBlankUserNames"]);
				// The user name is stored trimmed and lower-cased, so " JSmith " is saved as
				// "jsmith".
				dataCommand.Parameters.Add("@UserName", SqlDbType.NVarChar, 50).Value = UserNameTextBox.Text.Trim().ToLower();
				dataCommand.Parameters.Add("@Password", SqlDbType.NVarChar, 50).Value = PasswordTextBox.Text.Trim();
				// Each ShouldSave flag comes from the control settings and is sent next to its
				// field; how each flag is applied is left to dbo.SaveUser.
				dataCommand.Parameters.Add("@ShouldSavePassword", SqlDbType.Bit).Value
					= System.Convert.ToBoolean(this.LanraZoControlConfig.Settings["ShouldSavePassword"]);
				dataCommand.Parameters.Add("@FirstName", SqlDbType.NVarChar, 50).Value = FirstNameTextBox.Text;
				dataCommand.Parameters.Add("@MiddleInitial", SqlDbType.NVarChar, 1).Value = MiddleInitialTextBox.Text.Trim();
				dataCommand.Parameters.Add("@LastName", SqlDbType.NVarChar, 50).Value = LastNameTextBox.Text.Trim();
				dataCommand.Parameters.Add("@Context", SqlDbType.NVarChar, 255).Value = ContextTextBox.Text.Trim();
				dataCommand.Parameters.Add("@ShouldSaveContext", SqlDbType.Bit).Value
					= System.Convert.ToBoolean(this.LanraZoControlConfig.Settings["ShouldSaveContext"]);
				dataCommand.Parameters.Add("@Phone", SqlDbType.NVarChar, 10).Value = Utility.GetPhoneDigits(PhoneTextBox.Text);
				dataCommand.Parameters.Add("@PhoneExtension", SqlDbType.NVarChar, 20).Value = PhoneExtensionTextBox.Text.Trim();
				dataCommand.Parameters.Add("@PhoneType", SqlDbType.NVarChar, 20).Value = PhoneTypeDropDownList.SelectedValue.Trim();
				dataCommand.Parameters.Add("@ShouldSavePhone", SqlDbType.Bit).Value
					= System.Convert.ToBoolean(this.LanraZoControlConfig.Settings["ShouldSavePhone"]);
				dataCommand.Parameters.Add("@Email", SqlDbType.NVarChar, 100).Value = EmailTextBox.Text.Trim();
				dataCommand.Parameters.Add("@ShouldSaveEmail", SqlDbType.Bit).Value
					= System.Convert.ToBoolean(this.LanraZoControlConfig.Settings["ShouldSaveEmail"]);

				// The procedure reports through this flag whether the name is already taken,
				// instead of failing the save.
				SqlParameter isUserNameUniqueParameter = dataCommand.Parameters.Add("@IsUserNameUnique", SqlDbType.Bit);
				isUserNameUniqueParameter.Direction = ParameterDirection.Output;

				if (this.DatabaseConnection.State == ConnectionState.Closed)
					this.DatabaseConnection.Open();

				dataCommand.ExecuteNonQuery();

				// The procedure must set this flag, because the unboxing cast needs a bool. On
				// false, the user-name validator is marked invalid and the form stays on screen
				// with the entered values.
				if (!((bool) isUserNameUniqueParameter.Value)) {
					UserNameInUseCustomValidator.IsValid = false;
					PageErrors.FillErrors();
				}
				else
					RedirectToViewUserPage((int)outputUserIDParameter.Value);
			}
		}

		#endregion

		#region DeleteButton Events

		/// <summary>
		/// Deletes the user named by the query string and records the signed-in user as the one who
		/// deleted it. The button is only visible in edit mode.
		/// </summary>
		private void DeleteButton_Click(object sender, EventArgs e) {
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.DeleteUser";

			command.Parameters.Clear();
			command.Parameters.Add("@UserID", SqlDbType.Int).Value = System.Convert.ToInt32(Request.QueryString["UserID"]);
			command.Parameters.Add("@DeletedByUserID", SqlDbType.Int).Value = this.LanraZoUser.UserID;

			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			command.ExecuteNonQuery();

			RedirectToSearchStaff();
		}

		#endregion

		#region CancelButton Events

		/// <summary>
		/// OnLoad has already skipped all loading for this postback, so leaving for the search page
		/// is all that is left to do.
		/// </summary>
		private void CancelButton_Click(object sender, EventArgs e) {
			RedirectToSearchStaff();
		}

		#endregion

		#region Navigation

		private void RedirectToSearchStaff() {
			Response.Redirect(this.LanraZoPage.GetUrl("User","SearchUser",false));
		}

		private void RedirectToViewUserPage(int userID) {
			// The ID is joined with "&", which relies on the URL from GetUrl already carrying a
			// query string. For example, ID 42 adds "&userid=42".
			Response.Redirect(this.LanraZoPage.GetUrl("User","ViewUser",false) + "&userid=" + userID);
		}

		#endregion

		#region Properties

		public int UserID {
			get { return _userID; }
			set { _userID = value; }
		}

		#endregion
	}
}
