using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.Content {
	public class QuickLinks : LanraZoBaseCachedUserControl {
        protected Repeater QuickLinkRepeater;
            
        #region Events

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);

            QuickLinkRepeater.ItemCreated += new RepeaterItemEventHandler(QuickLinkRepeater_ItemCreated);
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            if(!ShouldCache || !IsCached) {
                SqlCommand command = DatabaseConnection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "dbo.GetQuickLinks";
                command.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;
                command.Parameters.Add("@SectionID", SqlDbType.Int).Value = this.LanraZoPage.LanraZoItem.SectionID;
                command.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = this.LanraZoPage.LanraZoUser.CanViewInactiveItems;

                SqlDataReader dataReader = null;
                try {
                    if(DatabaseConnection.State == ConnectionState.Closed) {
                        DatabaseConnection.Open();
                    }

                    dataReader = command.ExecuteReader();
                    QuickLinkRepeater.DataSource = dataReader;
                    QuickLinkRepeater.DataBind();

                    QuickLinkRepeater.Visible =
                        (QuickLinkRepeater.Items.Count == 0) ? false : true;
                }
                finally {
                    if(null != dataReader) {
                        dataReader.Close();
                    }
                }

                if(!QuickLinkRepeater.Visible) {
                    HideControl();
                }
            }
            else {
                if(IsCacheEmpty) {
                    HideControlWithoutCaching();
                }
            }
        }

        private void QuickLinkRepeater_ItemCreated(object sender, RepeaterItemEventArgs e) {
            // Type of Show Edit Button
            if(e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem) {
                e.Item.FindControl("ShowEditQuickLinkPlaceHolder").Visible 
                    = (this.LanraZoPage.UserAuthority > 3) 
                      ? true : false;
            }
        }

        #endregion

        #region Static Cache Methods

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
                return "Site" + this.LanraZoItem.SiteID + "Section" + this.LanraZoItem.SectionID + "QuickLink";
            }
        }

        /// <summary>
        /// Static function to allow any control that affects the other items to remove a cache from this control
        /// </summary>
        /// <param name="page"></param>
        public static void RemoveFromCache (LanraZoItem quicklinksItem, LanraZoPage page) {
            page.Cache.Remove("Site" + page.SiteID + "Section" + quicklinksItem.SectionID + "QuickLink");
        }

        #endregion
    }
}
