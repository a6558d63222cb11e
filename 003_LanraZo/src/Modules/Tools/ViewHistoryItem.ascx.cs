/*
 * Shows one saved history version of an item, chosen by the ItemHistoryID query string. Its title,
 * content and save date are exposed as protected fields for the markup, and the title and date are
 * appended to the page title. The rollback placeholder stays visible unless ShowRollback equals
 * "false", in any letter case. When the id is not a long, nothing is loaded and the fields keep
 * their defaults.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace LanraZo.Modules.Tools {
	public class ViewHistoryItem : LanraZoBaseUserControl {
		//controls
		protected System.Web.UI.WebControls.PlaceHolder RollbackItemPlaceHolder;

		//member variables
		protected string Title;
		protected string Content;
		protected DateTime SaveDate;

		//event handlers
		protected override void OnLoad(EventArgs e) {
			base.OnLoad (e);

			// A missing or non-numeric id skips both the query and the rollback check.
			if (Utility.IsLong(Request.QueryString["ItemHistoryID"])) {
				SqlCommand cmd = DatabaseConnection.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "dbo.GetItemHistory";

				cmd.Parameters.Clear();
				cmd.Parameters.Add("@ItemHistoryID", SqlDbType.BigInt).Value = Convert.ToInt64(Request.QueryString["ItemHistoryID"]);

				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();

				//get item history info from database
				SqlDataReader dr = cmd.ExecuteReader();
				if (dr.Read()) {
					// These are direct casts, so a DBNull in any of the three columns throws
					// instead of yielding an empty value.
					Title = (string)dr["Title"];
					Content = (string)dr["Content"];
					SaveDate = (DateTime)dr["SaveDate"];
					
					//append information to the page title
					LanraZoPage.PageTitle += Title + " (" + SaveDate.ToShortDateString() + ")";
				}
				dr.Close();

				//do not display the rollback button if queryString is false
				if (Request.QueryString["ShowRollback"] != null && Request.QueryString["ShowRollback"].ToLower() == "false")
					RollbackItemPlaceHolder.Visible = false;
			}
		}
	}
}
