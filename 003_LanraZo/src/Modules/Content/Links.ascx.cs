/*
 * Lists links under the current item for the current site. Sort order comes from the control's
 * SortPostDate setting. The repeater is hidden when no rows come back. Helper methods format each
 * link's text with status icons and an optional dash-prefixed summary.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Web.Caching;

namespace LanraZo.Modules.Content {
	/// <summary>
	/// Lists links.
	/// </summary>
	public class Links : LanraZoBaseCachedUserControl {
		protected System.Web.UI.WebControls.Repeater LinksRepeater;

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			// Abort if caching is on, and there is a cached version
			if (!this.ShouldCache || !this.IsCached) {
				SqlCommand cmd = this.DatabaseConnection.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "dbo.GetLinks";
				cmd.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;
				cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = this.LanraZoItem.ItemID;
				cmd.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = this.LanraZoUser.CanViewInactiveItems;
				// A missing SortPostDate setting is sent as an empty string, not as NULL. The
				// parameter is declared four characters wide.
				cmd.Parameters.Add("@SortPostDate", SqlDbType.VarChar, 4).Value = (this.LanraZoControlConfig.Settings["SortPostDate"] == null ? "" : this.LanraZoControlConfig.Settings["SortPostDate"]);

				SqlDataReader reader = null;
				try {
					if (this.DatabaseConnection.State == ConnectionState.Closed)
						this.DatabaseConnection.Open();

					reader = cmd.ExecuteReader();

					// The repeater binds to the open reader, so binding and the item count check
					// both happen before the reader is closed.
					this.LinksRepeater.DataSource = reader;
					this.LinksRepeater.DataBind();

					// Hide this control if there is no content
					this.LinksRepeater.Visible = (LinksRepeater.Items.Count != 0);
				} finally {
					if (reader != null)
						reader.Close();
				}
			}
		}

		/// <summary>
		/// Returns the title followed by the inactive and restricted icon markup. The page chooses
		/// that markup from each row's flag.
		/// </summary>
		protected string GetLinkText(object data) {
			IDataRecord contentItem = data as IDataRecord;
			return contentItem["Title"] + LanraZoPage.GetSmallInactiveImg((bool)contentItem["Inactive"])
					+ LanraZoPage.GetSmallRestrictedImg((bool)contentItem["Restricted"]);
		}

		/// <summary>
		/// Prefixes a non-empty summary with an en dash entity and returns an empty one unchanged.
		/// A NULL Summary column would fail the string cast.
		/// </summary>
		protected string GetLinkSummary(object data) {
			string summary = (string)((IDataRecord)data)["Summary"];
			return (summary.Length == 0 ? summary : "&ndash; " + summary);
		}

		#region Caching
		/// <summary>
		/// Only users who cannot see inactive items use the shared cached copy.
		/// </summary>
		public override bool ShouldCache {
			get {
				return !this.LanraZoUser.CanViewInactiveItems;
			}
		}

		/// <summary>
		/// The key is one entry per site and item, so every links control on the same item shares
		/// it.
		/// </summary>
		public override string CacheKey {
			get {
				return "Site" + this.LanraZoItem.SiteID + "Item" + LanraZoItem.ItemID + "Links";
			}
		}

		/// <summary>
		/// This must match CacheKey. Passing the item that hosts the links control clears its
		/// cached list.
		/// </summary>
		public static void RemoveFromCache(LanraZoItem contentItem, LanraZoPage page) {
			page.Cache.Remove("Site" + page.SiteID + "Item" + contentItem.ItemID + "Links");
		}
		#endregion
	}
}
