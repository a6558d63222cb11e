/*
 * Copies a content item, alone or with its branch, under a new parent through the CopyBranch
 * procedure. Each problem the procedure reports is shown in its own placeholder. When the new
 * parent sits on more than one site, the first submit fills a site drop-down instead of copying. A
 * hidden field set to "true" then makes OnInit rebuild that list on later postbacks, so the posted
 * choice can be matched to an item. On success, the cached copies of both items are evicted.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using LanraZo.Modules.Content;

namespace LanraZo.Modules.Tools
{
    public class CopyItem : LanraZoBaseUserControl
    {
        protected PlaceHolder PagesWereCopiedPlaceHolder;
        protected PlaceHolder CopyOptionRequiredPlaceHolder;
        protected PlaceHolder ItemIDAndParentIDNeedToBeIntegersPlaceHolder;
        protected PlaceHolder ItemIDDoesNotExistPlaceHolder;
        protected PlaceHolder ParentIDDoesNotExistPlaceHolder;
        protected PlaceHolder ItemToCopyAParentOfNewParentPlaceHolder;
        protected PlaceHolder ItemToCopyAndParentMustBeDifferentPlaceHolder;
        protected TextBox ItemIDTextBox;
        protected TextBox ParentIDTextBox;
        protected DropDownList CopyOptionDropDownList;
        protected PlaceHolder SectionOptionRequiredPlaceHolder;
        protected Button SubmitButton;
        protected PlaceHolder ItemToCopyHasOrphansPlaceHolder;
        protected PlaceHolder ParentSitePlaceHolder;
        protected DropDownList ParentSiteDropDownList;

        protected System.Web.UI.HtmlControls.HtmlInputHidden ShowParentSiteDropDownListHiddenValue;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The handler is attached during init, ahead of the point where the postback's click
            // event is raised.
            SubmitButton.Click += new EventHandler(SubmitButton_Click);

            // Check for a value in the hidden value for ShowParentSiteDropDownList. If set to 'true', then an
            // exception occurred that the parent has multiple sites. This should be checked first.
            if (Request.Form[ShowParentSiteDropDownListHiddenValue.UniqueID] == "true")
                GetSitesForParentItem();
        }

        protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

            // The current item is prefilled only on the first request, so an ID the user typed
            // survives postbacks.
            if (!IsPostBack)
                ItemIDTextBox.Text = this.LanraZoItem.ItemID.ToString();
        }
       
        private void SubmitButton_Click(object sender, EventArgs e)
        {
            // Both IDs must parse as integers before any other check runs; if not, only the
            // integer error placeholder is shown.
            if (Utility.IsInt(ItemIDTextBox.Text) && Utility.IsInt(ParentIDTextBox.Text))
            {
                int itemID = Convert.ToInt32(ItemIDTextBox.Text);
                int parentID = Convert.ToInt32(ParentIDTextBox.Text);
                // Checks run in order and stop at the first failure. Equal IDs, such as 12 and 12,
                // show the must-differ message. Next, an empty copy option shows the
                // option-required message. Only then is the database called.
                if (itemID == parentID)
                    ItemToCopyAndParentMustBeDifferentPlaceHolder.Visible = true;
                else if (CopyOptionDropDownList.SelectedItem.Value == string.Empty)
                    CopyOptionRequiredPlaceHolder.Visible = true;
                else
                {
                    // Create a SqlCommand and setup parameters to pass to the stored procedure.
                    SqlCommand cmd = DatabaseConnection.CreateCommand();
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.CommandText = "dbo.CopyBranch";
                    cmd.Parameters.Add("@SiteID", System.Data.SqlDbType.Int).Value = this.LanraZoPage.SiteID;
                    cmd.Parameters.Add("@ItemID", System.Data.SqlDbType.Int).Value = itemID;
                    cmd.Parameters.Add("@NewParentID", System.Data.SqlDbType.Int).Value = parentID;
                    // A target site is sent only when the site list is showing and its selection
                    // is an integer; otherwise NULL is passed.
                    cmd.Parameters.Add("@NewSiteID", System.Data.SqlDbType.Int).Value = 
                        ParentSitePlaceHolder.Visible && Utility.IsInt(ParentSiteDropDownList.SelectedValue) ? 
                        Utility.GetInt(ParentSiteDropDownList.SelectedValue) : 
                        (object)DBNull.Value;
                    cmd.Parameters.Add("@LastSavedUserID", System.Data.SqlDbType.Int).Value = this.LanraZoUser.UserID;
                    // A copy option value of "1" sets CopyItemOnly; any other non-empty value
                    // clears it.
                    cmd.Parameters.Add("@CopyItemOnly", System.Data.SqlDbType.Bit).Value = CopyOptionDropDownList.SelectedValue == "1";
                    // Each of the four bit outputs may come back NULL, and every check below
                    // treats NULL as no problem.
                    SqlParameter doesItemExist = cmd.Parameters.Add("@DoesItemExist", System.Data.SqlDbType.Bit);
                    doesItemExist.Direction = System.Data.ParameterDirection.Output;
                    SqlParameter doesParentExist = cmd.Parameters.Add("@DoesParentExist", System.Data.SqlDbType.Bit);
                    doesParentExist.Direction = System.Data.ParameterDirection.Output;
                    SqlParameter itemToCopyHasOrphans = cmd.Parameters.Add("@DoesItemContainOrphans", System.Data.SqlDbType.Bit);
                    itemToCopyHasOrphans.Direction = System.Data.ParameterDirection.Output;
                    SqlParameter multipleSitesOnParent = cmd.Parameters.Add("@NewParentIDOnMultipleSites", System.Data.SqlDbType.Bit);
                    multipleSitesOnParent.Direction = System.Data.ParameterDirection.Output;

                    // Open the database connect and run the command/stored procedure.
                    if(DatabaseConnection.State == System.Data.ConnectionState.Closed)
                        DatabaseConnection.Open();
                    cmd.ExecuteNonQuery();

                    // Check parameter doesItemExist - the ItemID is entered should exist.
                    if (!Convert.IsDBNull(doesItemExist.Value) && !(bool) doesItemExist.Value)
                        ItemIDDoesNotExistPlaceHolder.Visible = true;

                    // Check parameter doesParentExist - the parentID entered should exist.
                    else if (!Convert.IsDBNull(doesParentExist.Value) && !Convert.ToBoolean(doesParentExist.Value))
                        ParentIDDoesNotExistPlaceHolder.Visible = true;

                    // Check parameter doesItemContainOrphans.
                    else if (!Convert.IsDBNull(itemToCopyHasOrphans.Value) && Convert.ToBoolean(itemToCopyHasOrphans.Value))
                        ItemToCopyHasOrphansPlaceHolder.Visible = true;

                    // Get sites if parent exists on multiple sites. The stored procedure also checks that the
                    // user provided an already existing parent, which is why this exception is checked after the
                    // parent exists exception.
                    else if (!Convert.IsDBNull(multipleSitesOnParent.Value) 
                        && Convert.ToBoolean(multipleSitesOnParent.Value) 
                        && !ParentSitePlaceHolder.Visible)
                    {
                        // This branch is reached only while the site list is hidden. The first
                        // multi-site result lists the parent's sites and stops without copying.
                        // Once the list is showing, the same flag falls through to the success
                        // branch, with the chosen site sent as NewSiteID.
                        GetSitesForParentItem();
                        
                        // set to true so the user doesn't have to click the submit button again
                        ShowParentSiteDropDownListHiddenValue.Value = "true";
                    }
                    else
                    {
                        // Pages were copied - show success placeholder.
                        PagesWereCopiedPlaceHolder.Visible = true;

                        //get both itemID and parentID and alter cache
                        LanraZoItem copiedItem = LanraZo.LanraZoItem.GetLanraZoItem(itemID, this.LanraZoPage.SiteID, this.LanraZoPage);
                        // The parent is looked up on the chosen site when one was sent, or else on
                        // the current site, following the same rule used for NewSiteID.
                        LanraZoItem parentItem = LanraZo.LanraZoItem.GetLanraZoItem(parentID, 
                            ParentSitePlaceHolder.Visible && Utility.IsInt(ParentSiteDropDownList.SelectedValue) ? 
                            Utility.GetInt(ParentSiteDropDownList.SelectedValue) : 
                            this.LanraZoPage.SiteID, 
                            this.LanraZoPage);

                        // The copied item and the new parent are both evicted from the item, base
                        // item and breadcrumb caches, so later requests rebuild them.
                        LanraZo.LanraZoItem.RemoveFromCache(copiedItem);
                        BaseItem.RemoveFromCache(copiedItem);
                        BreadcrumbMenu.RemoveFromCache(copiedItem, this.LanraZoPage);

                        LanraZo.LanraZoItem.RemoveFromCache(parentItem);
                        BaseItem.RemoveFromCache(parentItem);
                        BreadcrumbMenu.RemoveFromCache(parentItem, this.LanraZoPage);
                    }
                }
            }
            else 
                ItemIDAndParentIDNeedToBeIntegersPlaceHolder.Visible = true;
        }

        /// <summary>
        /// Shows the site picker and fills it with the sites of the posted parent ID. It reads the
        /// raw form value rather than ParentIDTextBox.Text, because OnInit calls it before posted
        /// values reach the controls.
        /// </summary>
        public void GetSitesForParentItem()
        {
            // The picker becomes visible even when the parent ID is invalid. Since the click
            // handler calls this method only while the picker is hidden, a call from OnInit keeps
            // the items from being added twice in one request.
            ParentSitePlaceHolder.Visible = true;

            // Check for a valid value in the ParentIDTextBox control
            if (!Utility.IsInt(Request.Form[ParentIDTextBox.UniqueID]))
                ItemIDAndParentIDNeedToBeIntegersPlaceHolder.Visible = true;
            else
            {
                // Get the sites the provided parent item is on and list them.
                SqlDataReader dr = null;

                try
                {
                    SqlCommand cmd = DatabaseConnection.CreateCommand();
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.CommandText = "dbo.GetSitesForItem";
                    cmd.Parameters.Add("@ItemID", System.Data.SqlDbType.Int).Value = Convert.ToInt32(Request.Form[ParentIDTextBox.UniqueID]);
                    if (DatabaseConnection.State == System.Data.ConnectionState.Closed)
                        DatabaseConnection.Open();

                    // CloseConnection ties the shared DatabaseConnection to this reader, so
                    // closing the reader in the finally block also closes that connection.
                    dr = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);

                    // Process the data reader.
                    while (dr.Read())
                        ParentSiteDropDownList.Items.Add(new ListItem(dr["SiteName"].ToString(), dr["SiteID"].ToString()));
                }
                finally
                {
                    // Close the open SqlDataReader.
                    if (dr != null)
                        dr.Close();
                }
            }    
		}
	}
}
