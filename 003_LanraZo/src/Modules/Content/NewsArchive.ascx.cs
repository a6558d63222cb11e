using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;


namespace LanraZo.Modules.Content {
	public class NewsArchive : LanraZoBaseCachedUserControl {
        protected Repeater NewsRepeater;

        #region Events

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            if(!ShouldCache || !IsCached) {
                SqlCommand command = DatabaseConnection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "dbo.GetNews";
                command.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;
                command.Parameters.Add("@ItemID", SqlDbType.Int).Value = this.LanraZoItem.ItemID;
                command.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = this.LanraZoUser.CanViewInactiveItems;

                SqlDataReader dataReader= null;
                try {
                    if(DatabaseConnection.State == ConnectionState.Closed) {
                        DatabaseConnection.Open();
                    }

                    dataReader = command.ExecuteReader();
                    NewsRepeater.DataSource = dataReader;

                    NewsRepeater.DataBind();

                    // We don't want to show the control at all if no items were added
                    NewsRepeater.Visible = NewsRepeater.Items.Count == 0 ? false : true;
                }
                finally {
                    if(null != dataReader) {
                        dataReader.Close();
                    }
                }
            }
        }

        #endregion
        
        /// <summary>
        /// Returns if the system should cache the control. 
        /// If the user can view inactive items and that cache is served, the inactive item marker will not be there.
        /// </summary>
        public override bool ShouldCache {
            get {
                return !(this.LanraZoUser.CanViewInactiveItems);
            }
        }

        /// <summary>
        /// String that uniquely identifies a cache on this control on this item for this site.
        /// </summary>
        public override string CacheKey {
            get {
                return "Site" + this.LanraZoItem.SiteID + "Item" + this.LanraZoItem.ItemID + "NewsArchive";
            }
        }

        /// <summary>
        /// Static function to allow any control that affects the other items to remove a cache from this control
        /// </summary>
        /// <param name="page"></param>
        public static void RemoveFromCache (LanraZoItem newsItem, LanraZoPage page) {
            page.Cache.Remove("Site" + page.SiteID + "Item" + newsItem.ItemID + "NewsArchive");
        } 
	}
}
