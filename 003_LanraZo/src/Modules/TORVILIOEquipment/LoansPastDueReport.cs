/*
 * Lists the loans that are past their due date. Each load calls GetLoansPastDueDate and binds the
 * reader directly to the repeater. When no rows come back, the repeater is hidden and the
 * placeholder message is shown instead.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.TORVILIOEquipment
{
	public class LoansPastDueReport : LanraZoBaseUserControl
	{
		private string _database = System.Configuration.ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
	
		protected System.Web.UI.WebControls.Repeater LoansPastDueRepeater;
		protected System.Web.UI.WebControls.PlaceHolder NoLoansPastDuePlaceHolder;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			SqlDataReader reader = null;
			
			try
			{
				System.Data.SqlClient.SqlCommand c = this.DatabaseConnection.CreateCommand();
				c.CommandType = System.Data.CommandType.StoredProcedure;
				c.CommandText = _database + ".dbo.GetLoansPastDueDate";
				c.Parameters.Clear();

				if (this.DatabaseConnection.State == ConnectionState.Closed)
					this.DatabaseConnection.Open();
				// With CloseConnection, closing the reader in the finally block also closes the
				// shared connection.
				reader = c.ExecuteReader(CommandBehavior.CloseConnection);

				LoansPastDueRepeater.DataSource = reader;
				LoansPastDueRepeater.DataBind();
				// Items.Count is read after DataBind, because the reader can be enumerated only
				// once.
				LoansPastDueRepeater.Visible = LoansPastDueRepeater.Items.Count != 0;
				NoLoansPastDuePlaceHolder.Visible = LoansPastDueRepeater.Items.Count == 0;
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}
	}
}
