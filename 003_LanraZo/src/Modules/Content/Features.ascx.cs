using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace LanraZo.Modules.Content {
	/// <summary>
	/// This control lists the active features posted around today, most recently saved first.
	/// </summary>
	public class Features : LanraZoBaseCachedUserControl {
		protected System.Web.UI.WebControls.Repeater FeaturesRepeater;
		private int _featuresParentID;

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			// Get the Features ParentID from the settings
			_featuresParentID = Utility.GetInt(LanraZoControlConfig.Settings["FeaturesParentID"]);

			// Abort if caching is on, and there is a cached version
			if (!this.ShouldCache || !this.IsCached) {

				// Create Command for Features Repeater
				SqlCommand cmd = this.DatabaseConnection.CreateCommand();
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = @"
					SELECT Item.ItemID, Item.Title, Item.Content
					FROM dbo.Item
					INNER JOIN dbo.ItemSite ON ItemSite.ItemID = Item.ItemID
					WHERE ItemSite.SiteID = @SiteID 
					AND ItemSite.ParentID = @FeaturesParentID
					AND ItemSite.PostDate > @Yesterday 
					AND ItemSite.PostDate < @Tomorrow
					AND ItemSite.Inactive = 0
					ORDER BY ItemSite.LastSavedDate DESC;
				";
				cmd.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoItem.SiteID;
				cmd.Parameters.Add("@FeaturesParentID", SqlDbType.Int).Value = _featuresParentID;
				cmd.Parameters.Add("@Yesterday", SqlDbType.SmallDateTime).Value = DateTime.Now.Date.AddDays(-1);
				cmd.Parameters.Add("@Tomorrow", SqlDbType.SmallDateTime).Value = DateTime.Now.Date.AddDays(1);

				// Open a Reader and Databind it to the repeaters
				SqlDataReader reader = null;
				try {
					if (this.DatabaseConnection.State == ConnectionState.Closed)
						this.DatabaseConnection.Open();

					reader = cmd.ExecuteReader();

					// Only databind if there are features
					if (reader.HasRows) {
						FeaturesRepeater.DataSource = reader;
						FeaturesRepeater.DataBind();
					}
				} finally {
					if (reader != null) reader.Close();
				}
			}
		}

		#region Caching
		public override bool ShouldCache {
			get {
				return !this.LanraZoUser.CanViewInactiveItems;
			}
		}

		public override string CacheKey {
			get {
				return "Site" + this.LanraZoItem.SiteID + "Item" + _featuresParentID + "Features";
			}
		}

		public static void RemoveFromCache(LanraZoItem newsItem, LanraZoPage page) {
			page.Cache.Remove("Site" + page.SiteID + "Item" + newsItem.ItemID  + "Features");
		}
		#endregion
	}
}
