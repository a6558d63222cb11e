/*
 * Lists outstanding system requests on every load. It calls one stored procedure with no
 * parameters and binds its rows to a repeater, or shows the no-requests placeholder when none come
 * back.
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

	public class OutstandingMISRequestsReport : LanraZoBaseUserControl
	{
		private string _database = System.Configuration.ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"] ;

		protected PlaceHolder NoRequestsPlaceHolder;
		protected Repeater RequestRepeater;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			SqlDataReader dr = null;

			try
			{
				SqlCommand command = DatabaseConnection.CreateCommand();

				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _database + ".dbo.GetOutstandingSystemRequests";
				command.Parameters.Clear();
			
				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();

				// With CloseConnection, the reader's Close in the finally block also closes the
				// connection.
				dr = command.ExecuteReader(CommandBehavior.CloseConnection);

				RequestRepeater.DataSource = dr;
				RequestRepeater.DataBind();
				// Items.Count is read after DataBind, so zero means the procedure returned no
				// rows.
				RequestRepeater.Visible = (RequestRepeater.Items.Count != 0);
				NoRequestsPlaceHolder.Visible = (RequestRepeater.Items.Count == 0);
			}
			finally
			{
				if (dr != null)
					dr.Close();
			}
		}
	}
}
