/*
 * Lists orphaned items for the current site from dbo.GetOrphanedItems. The user ID is passed along
 * with a site-wide edit flag, which is true when the user's authority for the site is above 1.
 * When no rows come back, a placeholder is shown instead of the repeater.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace LanraZo.Modules.Tools {
	public class ViewOrphanedItems : LanraZoBaseUserControl {
		//controls
		protected System.Web.UI.WebControls.PlaceHolder NoOrphanPagesPlaceHolder;
		protected System.Web.UI.WebControls.Repeater OrphanPagesRepeater;

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad (e);

			SqlDataReader dr = null;
			try {
				SqlCommand cmd = DatabaseConnection.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "dbo.GetOrphanedItems";

				cmd.Parameters.Clear();
				cmd.Parameters.Add("@SiteID", SqlDbType.Int).Value = LanraZoPage.SiteID;
				cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = LanraZoUser.UserID;
				cmd.Parameters.Add("@CanUserEditEntireSite", SqlDbType.Bit).Value = (LanraZoUser.GetAuthorityForItem(LanraZoPage.SiteID) > 1);

				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();

				dr = cmd.ExecuteReader();
				OrphanPagesRepeater.DataSource = dr;
				OrphanPagesRepeater.DataBind();
				// The repeater's items exist once DataBind returns, so the visibility is decided
				// from the count while the reader is still open. With zero rows only the
				// placeholder shows.
				OrphanPagesRepeater.Visible = !(OrphanPagesRepeater.Items.Count == 0);
				NoOrphanPagesPlaceHolder.Visible = (OrphanPagesRepeater.Items.Count == 0);
			}
			finally {
				// The reader is closed here in every case, including when binding throws, so the
				// shared connection is released for later commands.
				if (dr != null)
					dr.Close();
			}
		}
	}
}
