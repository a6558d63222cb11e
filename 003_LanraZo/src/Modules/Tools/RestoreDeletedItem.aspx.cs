/*
 * Searches deleted items by title and lets an administrator restore one. On every load the posted
 * keys are scanned for RestoreN. A match calls dbo.RestoreDeletedItem with the posted ItemIDN and
 * ItemHistoryIDN over a database-owner connection, then redirects to the restored item's page.
 * Otherwise a non-blank title is searched with dbo.GetDeletedItems, and either the results or a
 * no-matches message is shown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.Tools
{
	public class RestoreDeletedItem : LanraZoBaseUserControl
	{
		protected System.Web.UI.WebControls.TextBox TitleTextBox;
		protected System.Web.UI.WebControls.Button RunReportButton;
		protected System.Web.UI.WebControls.PlaceHolder SearchResultsPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder NoMatchesPlaceHolder;
		protected System.Web.UI.WebControls.Repeater SearchResultsRepeater;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			
			// Everything starts hidden, and GetDeletedItems reveals only what applies to the
			// current search.
			this.SearchResultsPlaceHolder.Visible = false;
			this.NoMatchesPlaceHolder.Visible = false;
			this.SearchResultsRepeater.Visible = false;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Check to see if a request has come in to restore an item from a user with administrator authority. If so, call the proc
			foreach (string nextKey in this.Request.Form.AllKeys)
			{
				// The restore key runs only when UserAuthority is at least 5. A key such as
				// "Restore7" reads ItemID7 and ItemHistoryID7 from the same post.
				if (Regex.IsMatch(nextKey, @"Restore\d+") && this.LanraZoPage.UserAuthority >= 5)
				{
					this.RestoreItem(Convert.ToInt32(Request.Form["ItemID" + nextKey.Substring("Restore".Length)]), Convert.ToInt64(Request.Form["ItemHistoryID" + nextKey.Substring("Restore".Length)]));
					// Response.Redirect(string) ends the response, so later keys and the search
					// below do not run after a restore.
					Response.Redirect("page.aspx?item=" + Request.Form["ItemID" + nextKey.Substring("Restore".Length)]); 
				}
			}

			this.GetDeletedItems();
		}

		private void GetDeletedItems()
		{
			// Only process a search if we're given a term to search for
			if (this.TitleTextBox.Text.Trim() == String.Empty) { return; }
			
			// The results area is shown for any non-blank title, even when there turn out to be no
			// matches.
			this.SearchResultsPlaceHolder.Visible = true;

			SqlDataReader dataReader = null;
			try
			{
				SqlCommand command = this.DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.GetDeletedItems";
				command.Parameters.Clear();
				command.Parameters.Add("@Title",    SqlDbType.VarChar, 100).Value = this.TitleTextBox.Text.Trim();
				command.Parameters.Add("@SiteID",   SqlDbType.Int).Value = this.LanraZoPage.SiteID;

				if (this.DatabaseConnection.State == ConnectionState.Closed)
				{ this.DatabaseConnection.Open(); }

				dataReader = command.ExecuteReader();
				this.SearchResultsRepeater.DataSource = dataReader;
				this.SearchResultsRepeater.DataBind();

				// The count is taken after DataBind, so an empty reader gives zero items and shows
				// the no-matches message in place of the repeater.
				this.NoMatchesPlaceHolder.Visible  = (this.SearchResultsRepeater.Items.Count == 0);
				this.SearchResultsRepeater.Visible = (this.SearchResultsRepeater.Items.Count != 0);
			}
			finally
			{
				if (dataReader != null)
				{ dataReader.Close(); }
			}
		}

		private void RestoreItem(int itemID, long itemHistoryID)
		{
			SqlConnection databaseConnection = null;
			try
			{
				// Get a db connection that is using the db owner credentials (have to log in as the db owner to restore an item)
				databaseConnection = LanraZoDatabase.GetDatabaseOwnerConnection();

				// This command runs on its own database-owner connection, not the control's shared
				// DatabaseConnection.
				SqlCommand command = databaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.RestoreDeletedItem";
				command.Parameters.Clear();
				command.Parameters.Add("@ItemID",        SqlDbType.Int).Value = itemID;
				command.Parameters.Add("@ItemHistoryID", SqlDbType.Int).Value = itemHistoryID;

				if (databaseConnection.State == ConnectionState.Closed)
				{ databaseConnection.Open(); }

				command.ExecuteNonQuery();
			}
			finally
			{
				// That connection is closed in the finally block whether or not the procedure
				// succeeds.
				if (databaseConnection != null)
				{ databaseConnection.Close(); }
			}
		}
	}
}
