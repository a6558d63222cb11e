/*
 * Lets a staff directory user add or edit a job title, which is a name and a division, and delete
 * an existing one. The JobTitleID query string chooses the mode: when it is an integer, the record
 * is loaded on the first request and the division is locked; otherwise the page is relabelled as
 * an add form. Authority checks in OnInit and OnLoad swap the editing area for a message. Each
 * button either redirects to the maintenance page or shows a placeholder message when a stored
 * procedure reports a conflict.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using LanraZo.Code;

namespace LanraZo.Modules.StaffDirectory
{
	public class EditJobTitle : LanraZoBaseUserControl
	{
		/// <summary>
		/// Message placeholders that are switched on by the required-field checks, the authority
		/// checks or the output flags of the stored procedures.
		/// </summary>
		protected PlaceHolder JobTitleNameIsRequiredPlaceHolder;
		protected PlaceHolder DivisionIsRequiredPlaceHolder;
		protected PlaceHolder JobTitleNameIsAlreadyBeingUsedPlaceHolder;
		protected PlaceHolder CannotDeleteJobPlaceHolder;
		protected PlaceHolder NotInSameDivisionPlaceHolder;
		protected PlaceHolder NotEnoughAuthorityToEditPlaceHolder;
		protected PlaceHolder CanEditJobTitlesPlaceHolder;
		protected TextBox JobTitleNameTextBox;
		protected Code.Controls.CachedDropDownList DivisionIDDropDownList;
		protected Button SubmitButton;
		protected Button DeleteButton;
		protected Button CancelButton;

		#region Page Events
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// An authority level below 4 hides the editing area and shows the refusal message
			// instead.
			if (StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) < 4)
			{
				NotEnoughAuthorityToEditPlaceHolder.Visible = true;
				CanEditJobTitlesPlaceHolder.Visible = false;
			}

			// The list must be filled before an item in it can be selected below.
			StaffDirectoryUtilities.InitializeDivisionDropDownList(DivisionIDDropDownList);

			// At authority exactly 4 the user is held to their own division: it is preselected and
			// the list cannot be changed, so new titles go to that division.
			if (StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) == 4)
			{
				DivisionIDDropDownList.Items.FindByValue(StaffDirectoryUtilities.GetStaffDirectoryDivisionID(LanraZoUser).ToString()).Selected = true;
				DivisionIDDropDownList.ReadOnly = true;
			}

			// Handlers are wired in OnInit so they are attached before postback events are raised
			// after Load.
			SubmitButton.Click += SubmitButton_Click;
			CancelButton.Click += CancelButton_Click;
			DeleteButton.Click += DeleteButton_Click;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// No integer JobTitleID means adding: "Edit" in the title becomes "Add" and there is
			// nothing to delete.
			if (!Utility.IsInt(Request.QueryString["JobTitleID"]))
			{
				LanraZoPage.PageTitle = LanraZoPage.PageTitle.Replace("Edit", "Add");
				DeleteButton.Visible = false;
			}
			else
			{
				// Loading only on the first request keeps the user's posted edits from being
				// overwritten by the stored values on postback.
				if (!IsPostBack)
					GetJobTitleInformation();

				// A level-4 user opening a title from another division loses the edit form, so
				// user division 2 and title division 5 shows the not-in-same-division message. The
				// empty-value test keeps a blank selection from being converted.
				if (DivisionIDDropDownList.SelectedItem.Value != string.Empty &&
					StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) == 4 &&
					StaffDirectoryUtilities.GetStaffDirectoryDivisionID(LanraZoUser) !=
					Convert.ToInt32(DivisionIDDropDownList.SelectedItem.Value))
				{
					NotInSameDivisionPlaceHolder.Visible = true;
					CanEditJobTitlesPlaceHolder.Visible = false;
				}

				// An existing title cannot be moved to another division from this form.
				DivisionIDDropDownList.ReadOnly = true;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Reads the title's name and division through output parameters; a null name leaves the
		/// form unchanged.
		/// </summary>
		private void GetJobTitleInformation()
		{
			SqlCommand DatabaseCommand = DatabaseConnection.CreateCommand();
			DatabaseCommand.CommandType = CommandType.StoredProcedure;
			DatabaseCommand.CommandText = "dbo.GetJobTitleInformation";

			DatabaseCommand.Parameters.Clear();

			DatabaseCommand.Parameters.Add("@JobTitleID", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["JobTitleID"]);

			SqlParameter NameParameter = DatabaseCommand.Parameters.Add("@Name", SqlDbType.NVarChar, 100);
			NameParameter.Direction = ParameterDirection.Output;

			SqlParameter DivisionIDParameter = DatabaseCommand.Parameters.Add("@DivisionID", SqlDbType.Int);
			DivisionIDParameter.Direction = ParameterDirection.Output;

			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			DatabaseCommand.ExecuteNonQuery();

			if (!Convert.IsDBNull(NameParameter.Value))
			{
				JobTitleNameTextBox.Text = (string) NameParameter.Value;
				// Clears the division OnInit may have preselected, since a DropDownList with two
				// selected items throws when rendered.
				DivisionIDDropDownList.ClearSelection();
				DivisionIDDropDownList.Items.FindByValue(DivisionIDParameter.Value.ToString()).Selected = true;
			}
		}
		#endregion

		#region Button Events
		private void SubmitButton_Click(object sender, EventArgs e)
		{
			// Both required checks run before the early return, so both messages can show at once.
			string JobTitleName = JobTitleNameTextBox.Text.Trim();

			DivisionIsRequiredPlaceHolder.Visible = (DivisionIDDropDownList.SelectedItem.Value == string.Empty);
			JobTitleNameIsRequiredPlaceHolder.Visible = (JobTitleName == string.Empty);

			if (DivisionIsRequiredPlaceHolder.Visible || JobTitleNameIsRequiredPlaceHolder.Visible)
				return;

			SqlCommand DatabaseCommand = DatabaseConnection.CreateCommand();
			DatabaseCommand.CommandType = CommandType.StoredProcedure;
			DatabaseCommand.CommandText = "dbo.SaveJobTitle";

			DatabaseCommand.Parameters.Clear();

			// JobTitleID is sent as SQL NULL when adding, so the same procedure is called for add
			// and update.
			DatabaseCommand.Parameters.Add("@JobTitleID", SqlDbType.Int).Value = Utility.IsInt(Request.QueryString["JobTitleID"]) ? Convert.ToInt32(Request.QueryString["JobTitleID"]) : Convert.DBNull;
			DatabaseCommand.Parameters.Add("@Name", SqlDbType.NVarChar, 100).Value = JobTitleName;
			DatabaseCommand.Parameters.Add("@DivisionID", SqlDbType.Int).Value = Convert.ToInt32(DivisionIDDropDownList.SelectedItem.Value);

			SqlParameter IsJobTitleNameUniqueParameter = DatabaseCommand.Parameters.Add("@IsJobTitleNameUnique", SqlDbType.Bit);
			IsJobTitleNameUniqueParameter.Direction = ParameterDirection.Output;

			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			DatabaseCommand.ExecuteNonQuery();

			// The procedure reports a duplicate name through this flag; the user then stays on the
			// form with the message instead of being redirected.
			if ((bool) IsJobTitleNameUniqueParameter.Value)
				RedirectToStaffDirectoryMaintenance();
			else
				JobTitleNameIsAlreadyBeingUsedPlaceHolder.Visible = true;
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			RedirectToStaffDirectoryMaintenance();
		}

		private void DeleteButton_Click(object sender, EventArgs e)
		{
			SqlCommand DatabaseCommand = DatabaseConnection.CreateCommand();
			DatabaseCommand.CommandType = CommandType.StoredProcedure;
			DatabaseCommand.CommandText = "dbo.DeleteJobTitle";

			DatabaseCommand.Parameters.Clear();

			DatabaseCommand.Parameters.Add("@JobTitleID", SqlDbType.Int).Value = Utility.IsInt(Request.QueryString["JobTitleID"]) ? Convert.ToInt32(Request.QueryString["JobTitleID"]) : Convert.DBNull;

			SqlParameter CanDeleteJobTitleParameter = DatabaseCommand.Parameters.Add("@CanDeleteJobTitle", SqlDbType.Bit);
			CanDeleteJobTitleParameter.Direction = ParameterDirection.Output;

			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			DatabaseCommand.ExecuteNonQuery();

			// When the procedure refuses the delete, the page stays with a message; otherwise it
			// returns to maintenance.
			if (!(bool)CanDeleteJobTitleParameter.Value)
				CannotDeleteJobPlaceHolder.Visible = true;
			else
				RedirectToStaffDirectoryMaintenance();
		}
		#endregion

		#region URL Directing
		/// <summary>
		/// Response.Redirect with one argument ends the current response, so no code after a call
		/// to this method runs.
		/// </summary>
		private void RedirectToStaffDirectoryMaintenance()
		{
			Response.Redirect(LanraZoPage.GetUrl("StaffDirectory", "Maintenance", false));
		}
		#endregion
	}
}
