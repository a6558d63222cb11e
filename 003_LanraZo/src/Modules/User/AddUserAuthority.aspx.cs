/*
 * Inserts one user-item authority row each time this page loads. The user, item and authority come
 * from the posted form, and the current user's ID is recorded as the approver. It opens its own
 * connection from the LanraZoEditorConnectionString app setting and closes it in finally.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Configuration;

namespace LanraZo.Modules.User
{
	public class AddUserAuthority : System.Web.UI.Page
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoEditorConnectionString"]);
			try 
			{
				SqlCommand command = conn.CreateCommand();
				command.CommandText = "dbo.InsertUserItemAuthority";
				command.CommandType = System.Data.CommandType.StoredProcedure;
				command.Parameters.Clear();
				// @UserID, @ItemID, @Authority, @ApprovingUserID
				command.Parameters.Add("@UserID", SqlDbType.Int).Value = Convert.ToInt32(Request.Form["UserID"]);
				command.Parameters.Add("@ItemID", SqlDbType.Int).Value = Convert.ToInt32(Request.Form["ItemID"]);
				command.Parameters.Add("@Authority", SqlDbType.Int).Value = Convert.ToInt32(Request.Form["Authority"]) ;
				command.Parameters.Add("@ApprovingUserID", SqlDbType.Int).Value = LanraZoUser.GetLanraZoUser().UserID;

				if (conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}

				command.ExecuteNonQuery();
			}
			finally
			{
				if (conn != null)
				{
					conn.Close();
				}
			}
		}
	}
}
