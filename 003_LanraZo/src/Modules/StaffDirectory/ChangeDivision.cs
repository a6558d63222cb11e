/*
 * Moves one staff member, identified by the userid query value, to a different division. On the
 * first request OnLoad reads the user's name and current division through output parameters. Each
 * request then removes the current division from the choice list. The current division ID travels
 * in a hidden field, so it survives postbacks without another database call. Submit writes the new
 * division and every exit path redirects back to ViewStaff.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using LanraZoBaseUserControl=LanraZo.LanraZoBaseUserControl;
using CachedDropDownList=LanraZo.Code.Controls.CachedDropDownList;

namespace LanraZo.Modules.StaffDirectory {
	public class ChangeDivision : LanraZoBaseUserControl {
		protected PlaceHolder				UnauthorizedPlaceHolder;
		protected PlaceHolder				AuthorizedPlaceHolder;
		protected PlaceHolder				NewDivisionRequiredErrorPlaceHolder;
		protected TextBox					UserNameTextBox;
		protected HtmlInputHidden			CurrentDivisionIDHiddenField;
		protected TextBox					CurrentDivisionNameTextBox;
		protected CachedDropDownList		NewDivisionDropDownList;
		protected Button					SubmitButton;
		protected Button					CancelButton;

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			
			// A missing or non-integer userid redirects away before any Convert.ToInt32 on it
			// runs, because Response.Redirect ends the response.
			if(!Utility.IsInt(Request.QueryString["userid"])) {
				RedirectToViewStaff();
			}

			// Users below authority 5 get the unauthorized panel in place of the form.
			if(StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) < 5) {
				UnauthorizedPlaceHolder.Visible = true;
				AuthorizedPlaceHolder.Visible = false;
			}

			SubmitButton.Click += new EventHandler(SubmitButton_Click);
			CancelButton.Click += new EventHandler(CancelButton_Click);

			StaffDirectoryUtilities.InitializeDivisionDropDownList(NewDivisionDropDownList);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad (e);

			if (!IsPostBack) {
				SqlCommand command = DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.GetUserDivisionInformation";
				command.Parameters.Clear();
				// The query key is "UserID" here and "userid" in OnInit. Both read the same value
				// because query string lookups ignore case.
				command.Parameters.Add("@UserID", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["UserID"]);
				SqlParameter spFirstName = command.Parameters.Add("@FirstName", SqlDbType.NVarChar, 50);
				spFirstName.Direction = ParameterDirection.Output;
				SqlParameter spLastName = command.Parameters.Add("@LastName", SqlDbType.NVarChar, 50);
				spLastName.Direction = ParameterDirection.Output;
				SqlParameter spDivisionID = command.Parameters.Add("@DivisionID", SqlDbType.Int);
				spDivisionID.Direction = ParameterDirection.Output;
				SqlParameter spDivisionName = command.Parameters.Add("@DivisionName", SqlDbType.NVarChar, 100);
				spDivisionName.Direction = ParameterDirection.Output;

				if(DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();
				command.ExecuteNonQuery();

				// A DBNull first name leaves the fields empty. The hidden field is then blank, and
				// the removal below finds nothing to take out.
				if(spFirstName.Value != Convert.DBNull) {
					UserNameTextBox.Text = spFirstName.Value.ToString() + " " + spLastName.Value.ToString();
					CurrentDivisionIDHiddenField.Value = spDivisionID.Value.ToString();
					CurrentDivisionNameTextBox.Text = spDivisionName.Value.ToString();
				}
			}

			// Runs on postbacks too, so the current division never appears as a choice after the
			// list is rebuilt.
			NewDivisionDropDownList.Items.Remove(NewDivisionDropDownList.Items.FindByValue(CurrentDivisionIDHiddenField.Value));
		}

		private void SubmitButton_Click(object sender, EventArgs e) {
			// Picking the current division redirects without an update, since the redirect ends
			// the response. An empty choice shows the error and stops.
			if(CurrentDivisionIDHiddenField.Value == NewDivisionDropDownList.SelectedItem.Value)
				RedirectToViewStaff();
			else if(NewDivisionDropDownList.SelectedItem.Value == string.Empty) {
				NewDivisionRequiredErrorPlaceHolder.Visible = true;
				return;
			}

			// Reached only with a non-empty division that differs from the current one.
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.UpdateDivisionForStaff";
			command.Parameters.Clear();
			command.Parameters.Add("@UserID", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["UserID"]);
			command.Parameters.Add("@NewDivisionID", SqlDbType.Int).Value = Convert.ToInt32(NewDivisionDropDownList.SelectedItem.Value);

			if(DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();
			command.ExecuteNonQuery();

			RedirectToViewStaff();
		}

		private void CancelButton_Click(object sender, EventArgs e) {
			RedirectToViewStaff();
		}

		private void RedirectToViewStaff() {
			Response.Redirect(LanraZoPage.GetUrl("StaffDirectory", "ViewStaff", false) + "&userid=" + Request.QueryString["UserID"]);
		}
	}
}
