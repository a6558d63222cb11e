/*
 * Lists the featurettes for the current site and item in a repeater. Users who cannot see inactive
 * items share one cached copy per section. ItemCreated is wired in OnInit so it is in place before
 * OnLoad binds data. If nothing is returned, the control hides itself. When a cached copy exists
 * and is empty, it hides without writing to the cache.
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
using System.Data.SqlTypes;
using System.Web.Caching;

namespace LanraZo.Modules.Content {
	/// <summary>
	/// Creates the featurettes. This will be used on the "Featured Work" page.
	/// </summary>
	public class Featurettes : LanraZoBaseCachedUserControl {
		protected System.Web.UI.WebControls.Repeater FeaturetteRepeater;

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			// This handler must be attached before DataBind runs in OnLoad. Otherwise the edit
			// placeholders keep their markup default.
			FeaturetteRepeater.ItemCreated += new RepeaterItemEventHandler(FeaturetteRepeater_ItemCreated);
		}

		protected override void OnLoad(System.EventArgs e) {
			base.OnLoad(e);

			if (!this.ShouldCache || !this.IsCached) {
				SqlCommand cmd = this.DatabaseConnection.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "dbo.GetFeaturettes";
				cmd.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;
				cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = this.LanraZoPage.ItemID;
				// Users who may see inactive items get them from the procedure. ShouldCache keeps
				// their view out of the shared cache.
				cmd.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = this.LanraZoPage.LanraZoUser.CanViewInactiveItems;

				SqlDataReader reader = null;
				try {
					if (this.DatabaseConnection.State == ConnectionState.Closed)
						this.DatabaseConnection.Open();

					reader = cmd.ExecuteReader();

					// The repeater reads the rows straight from the open reader, so binding has to
					// finish before the finally block closes it.
					FeaturetteRepeater.DataSource = reader;
					FeaturetteRepeater.DataBind();

					// If there are no featurettes, then hide this control
					if (FeaturetteRepeater.Items.Count == 0)
						HideControl();
				} finally {
					if (reader != null) reader.Close();
				} 
			} else if (IsCacheEmpty)
				HideControlWithoutCaching();
		}

		/// <summary>
		/// Only data rows hold the edit placeholder, so header, footer and separator items are
		/// skipped. The placeholder shows only when UserAuthority is above 3.
		/// </summary>
		private void FeaturetteRepeater_ItemCreated(object sender, RepeaterItemEventArgs e) {
			if ((e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem))
				e.Item.FindControl("ShowEditFeaturettePlaceHolder").Visible = (this.LanraZoPage.UserAuthority > 3);
		}

		#region Caching
		public override bool ShouldCache {
			get {
				return !this.LanraZoUser.CanViewInactiveItems;
			}
		}

		/// <summary>
		/// The key uses the section rather than the item, so every item in a section shares one
		/// cached list.
		/// </summary>
		public override string CacheKey {
			get {
				return "Site" + this.LanraZoItem.SiteID + "Section" + this.LanraZoItem.SectionID + "Featurettes";
			}
		}

		/// <summary>
		/// This must build the same string as CacheKey, taking the site from the page and the
		/// section from the given item.
		/// </summary>
		public static void RemoveFromCache(LanraZoItem featurettesItem, LanraZoPage page) {
			page.Cache.Remove("Site" + page.SiteID + "Section" + featurettesItem.SectionID + "Featurettes");
		}
		#endregion

	}
}
