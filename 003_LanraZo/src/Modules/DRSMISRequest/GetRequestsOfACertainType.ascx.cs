/*
 * Lists requests of one type. On the first load the type is preselected from the RequestType query
 * value. On every load, postbacks included, the search runs for the selected type and binds the
 * reader's rows to a repeater, or shows the no-matches placeholder when none come back. Admin and
 * contact group members search with bureau group "TORVILIO", school admins and contacts with
 * "Schools", and other users without one. The selected type's text plus " Requests" is appended to
 * the page title.
 */
namespace LanraZo.Modules.DRSMISRequest
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	using LanraZo.Code;

	public class GetRequestsOfACertainType : LanraZoBaseUserControl
	{
		protected DropDownList RequestTypeDropDownList;
		protected Button GetRequestsButton;
		protected PlaceHolder NoMatchesPlaceHolder;
		protected Repeater RequestRepeater;
		private string _database = System.Configuration.ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			if (!IsPostBack)
			{
				// Make the drop down list work!
				int index = RequestTypeDropDownList.Items.IndexOf(RequestTypeDropDownList.Items.FindByValue(Request.QueryString["RequestType"]));
				// A missing or unlisted query value gives -1, so the list's default selection
				// stays.
				if (index != -1)
					RequestTypeDropDownList.SelectedIndex = index;
			}

			PerformSearch();

			// Append the request type to the result list...
			LanraZoPage.PageTitle = LanraZoPage.PageTitle + RequestTypeDropDownList.SelectedItem.Text + " Requests";
		}

		/// <summary>
		/// An empty selected value means no type was chosen, and the repeater and placeholder are
		/// left untouched.
		/// </summary>
		private void PerformSearch()
		{
			// If the request type wasn't selected, just exit...
			if (RequestTypeDropDownList.SelectedItem.Value == string.Empty)
				return;

			SqlDataReader dr = null;

			try
			{
				SqlCommand command = DatabaseConnection.CreateCommand();

				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _database + ".dbo.GetRequestsOfACertainType";
				command.Parameters.Clear();

				command.Parameters.Add("@RequestType", SqlDbType.NVarChar, 20).Value = RequestTypeDropDownList.SelectedItem.Value;
			
				// The admin and contact checks come first, so a user in both those and a school
				// group searches as "TORVILIO".
				if (LanraZoUser.IsInGroup(LanraZoSiteConfig.GetGroupID("DRSMISRequest", "DRSMISRequestAdmin")) || LanraZoUser.IsInGroup(LanraZoSiteConfig.GetGroupID("DRSMISRequest", "DRSMISRequestContact")))
					command.Parameters.Add("@BureauGroup", SqlDbType.NVarChar, 10).Value = "TORVILIO";
				else if (LanraZoUser.IsInGroup(LanraZoSiteConfig.GetGroupID("DRSMISRequest", "DRSMISRequestSchoolAdmin")) || LanraZoUser.IsInGroup(LanraZoSiteConfig.GetGroupID("DRSMISRequest", "DRSMISRequestSchoolContact")))
					command.Parameters.Add("@BureauGroup", SqlDbType.NVarChar, 10).Value = "Schools";
			
				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();

				// CloseConnection makes the reader's Close in the finally block also close the
				// connection.
				dr = command.ExecuteReader(CommandBehavior.CloseConnection);

				RequestRepeater.DataSource = dr;
				RequestRepeater.DataBind();
				// Items.Count is read after DataBind, so it equals the number of rows returned.
				RequestRepeater.Visible = (RequestRepeater.Items.Count != 0);
				NoMatchesPlaceHolder.Visible = (RequestRepeater.Items.Count == 0);
			}
			finally
			{
				if (dr != null)
					dr.Close();
			}
		}
	}
}
