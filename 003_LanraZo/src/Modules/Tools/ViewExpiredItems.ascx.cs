/*
 * Reports items whose expiration falls in a date range, which defaults to seven days before and
 * after today. OnInit hides every result area and fills the date boxes. OnLoad runs the report on
 * every request when both boxes hold valid SQL dates, so a Run Report postback rebuilds it from
 * the posted dates. GetPageExpirationInformation binds dbo.GetItemExpirationInformation to the
 * repeater. Then either the repeater or the no-matches placeholder is shown.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace LanraZo.Modules.Tools {
	public class ViewExpiredItems : LanraZoBaseUserControl {
		//controls
		protected System.Web.UI.WebControls.TextBox EndDateTextBox;
		protected System.Web.UI.WebControls.TextBox StartDateTextBox;
		protected System.Web.UI.WebControls.Button RunReportButton;
		protected System.Web.UI.WebControls.PlaceHolder SearchResultsPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder NoMatchesPlaceHolder;
		protected System.Web.UI.WebControls.Repeater SearchResultsRepeater;
	
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			//hide the results boxes
			SearchResultsPlaceHolder.Visible = false;
			NoMatchesPlaceHolder.Visible = false;
			SearchResultsRepeater.Visible = false;

			//populate the start and end date text boxes
			StartDateTextBox.Text = DateTime.Now.AddDays(-7).ToShortDateString();
			EndDateTextBox.Text = DateTime.Now.AddDays(7).ToShortDateString();
		}

		protected override void OnLoad(System.EventArgs e) {
			base.OnLoad (e);

			//populate the search results boxes onLoad
			if (
				Utility.IsSqlDate(StartDateTextBox.Text.Trim()) && 
				Utility.IsSqlDate(EndDateTextBox.Text.Trim())
			) {
				GetPageExpirationInformation();
				SearchResultsPlaceHolder.Visible = true;
				// The counts are read after binding. With zero rows the results area shows only
				// the no-matches placeholder.
				NoMatchesPlaceHolder.Visible = SearchResultsRepeater.Items.Count == 0;
				SearchResultsRepeater.Visible = !(SearchResultsRepeater.Items.Count == 0);
			}
		}

		/// <summary>
		/// The dates are checked again, untrimmed, so this method returns without binding when the
		/// untrimmed text fails Utility.IsSqlDate.
		/// </summary>
		private void GetPageExpirationInformation() {
			//validate the dates
			if (
				!Utility.IsSqlDate(StartDateTextBox.Text) || 
				!Utility.IsSqlDate(EndDateTextBox.Text)
			) {
				return;
			}

			SqlDataReader dr = null;
			try {
				SqlCommand cmd = DatabaseConnection.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "dbo.GetItemExpirationInformation";

				cmd.Parameters.Clear();
				cmd.Parameters.Add("@SiteID", SqlDbType.Int).Value = LanraZoPage.SiteID;
				cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = LanraZoUser.UserID;
				// The procedure receives both the user ID and a site-wide edit flag, which is true
				// when the user's authority for the site is above 1.
				cmd.Parameters.Add("@CanUserEditEntireSite", SqlDbType.Bit).Value = (LanraZoUser.GetAuthorityForItem(LanraZoPage.SiteID) > 1);
				cmd.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = Convert.ToDateTime(StartDateTextBox.Text.Trim());
				cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = Convert.ToDateTime(EndDateTextBox.Text.Trim());

				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();

				dr = cmd.ExecuteReader();
				SearchResultsRepeater.DataSource = dr;
				SearchResultsRepeater.DataBind();
			}
			finally {
				if (dr != null)
					dr.Close();
			}
		}
	}
}
