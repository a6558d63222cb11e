/*
 * Lists the saved history versions of the current item for logged-in users. Each row is numbered
 * so the first row returned gets the highest number. dbo.GetItemHistoryList returns the rows and,
 * through output parameters, the ID and name of the last user to save. Those values are exposed as
 * protected fields. The rows are copied into a DataTable with an extra count column, and that
 * table is bound to the repeater. Then the results or no-results placeholder is shown by row
 * count.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace LanraZo.Modules.Tools {
	public class ViewHistoryItems : LanraZoBaseUserControl {
		//controls
		protected System.Web.UI.WebControls.Repeater ResultsRepeater;
		protected System.Web.UI.WebControls.PlaceHolder NoResultsPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder ResultsPlaceHolder;

		//member variables
		protected int LastSavedUserID;
		protected string LastSavedFirstName;
		protected string LastSavedLastName;

		//event handlers
		protected override void OnLoad(EventArgs e) {
			base.OnLoad (e);

			//if user is not logged in, don't let the see the history
			if (!LanraZoUser.IsLoggedIn) {
				// Anonymous users get nothing bound, and the placeholders keep whatever visibility
				// the markup gives them.
				return;
			}

			SqlDataReader dr = null;
			try {
				SqlCommand cmd = DatabaseConnection.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "dbo.GetItemHistoryList";

				cmd.Parameters.Clear();
				cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = LanraZoItem.ItemID;
				// With SqlClient, output parameter values are set only once the data reader is
				// closed, which is why the reader is closed before they are read.
				SqlParameter lastSavedUserIDParameter = cmd.Parameters.Add("@LastSavedUserID", SqlDbType.Int);
				lastSavedUserIDParameter.Direction = ParameterDirection.Output;
				SqlParameter lastSavedFirstNameParameter = cmd.Parameters.Add("@LastSavedFirstName", SqlDbType.VarChar, 50);
				lastSavedFirstNameParameter.Direction = ParameterDirection.Output;
				SqlParameter lastSavedLastNameParameter = cmd.Parameters.Add("@LastSavedLastName", SqlDbType.VarChar, 50);
				lastSavedLastNameParameter.Direction = ParameterDirection.Output;

				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();

				dr = cmd.ExecuteReader();

				//add a mechanism to number the history records as they are displayed
				DataTable dt = new DataTable();
				dt.Columns.Add("ItemHistoryCount");
				dt.Columns.Add("ItemHistoryID");
				dt.Columns.Add("UserID");
				dt.Columns.Add("FirstName");
				dt.Columns.Add("LastName");
				dt.Columns.Add("SaveDate");
				DataRow newRow;
				while (dr.Read()) {
					//this value will get overwritten later
					newRow = dt.NewRow();
					newRow["ItemHistoryCount"] = "0";

					//copy values to new datatable
					newRow["ItemHistoryID"] = dr["ItemHistoryID"].ToString();
					newRow["UserID"] = dr["UserID"].ToString();
					newRow["FirstName"] = dr["FirstName"].ToString();
					newRow["LastName"] = dr["LastName"].ToString();
					newRow["SaveDate"] = dr["SaveDate"].ToString();

					//add datarow to the datatable
					dt.Rows.Add(newRow);
				}
				
				//do number values now
				for (int i=0;i<dt.Rows.Count;i++) {
					// The numbers count down from the total. With 3 rows, rows 0, 1 and 2 get "3",
					// "2" and "1".
					dt.Rows[i]["ItemHistoryCount"] = (dt.Rows.Count - i).ToString();
				}
				
				ResultsRepeater.DataSource = dt;
				ResultsRepeater.DataBind();
				// This close has to come before the output parameters are read below.
				dr.Close();

				LastSavedUserID = Convert.ToInt32(lastSavedUserIDParameter.Value);
				LastSavedFirstName = lastSavedFirstNameParameter.Value.ToString();
				LastSavedLastName = lastSavedLastNameParameter.Value.ToString();

				ResultsRepeater.Visible = ResultsRepeater.Items.Count > 0;
				ResultsPlaceHolder.Visible = ResultsRepeater.Items.Count > 0;
				NoResultsPlaceHolder.Visible = ResultsRepeater.Items.Count == 0;
			}
			finally {
				// This covers failures before the explicit close. Closing an already closed reader
				// again is harmless.
				if (dr != null)
					dr.Close();
			}
		}
	}
}
