/*
 * Renders the breadcrumb trail for the current item by binding the rows of dbo.GetBreadCrumb to a
 * repeater. The query is skipped when the cached base control already holds output for this item.
 * Users who can view inactive items are never cached. RemoveFromCache builds the same key so an
 * edit elsewhere can invalidate the entry.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Caching;


namespace LanraZo.Modules.Content
{
	/// <summary>
	///		Summary description for Breadcrumb.
	/// </summary>
	public class Breadcrumb : LanraZoBaseCachedUserControl
	{
		protected System.Web.UI.WebControls.Repeater BreadcrumbRepeater;
	
		#region Event Handling

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The query runs when caching is off for this user or nothing is cached yet, so cached
            // output is never rebound.
            if (!this.ShouldCache || !this.IsCached)
            {
                GetBreadcrumb();
            }
        }

        public void GetBreadcrumb()
        {
            SqlDataReader reader = null;

            try
            {
                SqlCommand getBreadcrumbCommand = DatabaseConnection.CreateCommand();
                getBreadcrumbCommand.CommandType = CommandType.StoredProcedure;
                getBreadcrumbCommand.CommandText = "dbo.GetBreadCrumb";
                getBreadcrumbCommand.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;
                // The parameter size is taken from the lineage string's own length, so the full
                // value is always sent.
                getBreadcrumbCommand.Parameters.Add("@Lineage", SqlDbType.VarChar, this.LanraZoPage.LanraZoItem.Lineage.Length).Value = this.LanraZoPage.LanraZoItem.Lineage;
                getBreadcrumbCommand.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = this.LanraZoPage.LanraZoUser.CanViewInactiveItems;

                if (DatabaseConnection.State == ConnectionState.Closed)
                {
                    DatabaseConnection.Open();
                }

                reader = getBreadcrumbCommand.ExecuteReader();

                // With no rows the repeater is left unbound and renders nothing.
                if (reader.HasRows)
                {
                    BreadcrumbRepeater.DataSource = reader;
                    BreadcrumbRepeater.DataBind();
                }
                reader.Close();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        #endregion

        #region ICached

        /// <summary>
        /// Users who can see inactive items get a different trail, so their output is never cached
        /// and never shared with other users.
        /// </summary>
        public override bool ShouldCache
        {
            get
            {
                //determine when to cache the results
                return !this.LanraZoUser.CanViewInactiveItems;
            }
        }

        public override string CacheKey
        {
            get
            {
                return "Site" + this.LanraZoItem.SiteID + "Item" + this.LanraZoItem.ItemID + "Breadcrumb";
            }
        }

        /// <summary>
        /// Builds its key from page.SiteID, while CacheKey uses the item's SiteID. The two must
        /// produce the same string for this removal to hit the cached entry.
        /// </summary>
        public static void RemoveFromCache(LanraZoItem contentItem, LanraZoPage page)
        {
            page.Cache.Remove("Site" + page.SiteID + "Item" + contentItem.ItemID + "Breadcrumb");
        }
        #endregion
	}
}
