/*
 * On postback, applies the chosen approval level and restriction value to the current item's
 * branch through the PerformBranchOption procedure. It then evicts the item and its breadcrumb
 * menu from cache so later pages read the new state. A first request does nothing beyond rendering
 * the form.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.Tools
{
    public class ApproveRestrictBranch : LanraZoBaseUserControl
    {
        
        #region Private/Public Fields

        protected DropDownList ApprovalLevelDropDownList;
        protected DropDownList RestrictBranchDropDownList;
        protected Button SubmitButton;

        #endregion

        #region OnLoad

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (IsPostBack)
                PerformBranchOption();
        }

        #endregion

        #region Private Methods

        private void PerformBranchOption()
        {
            System.Data.SqlClient.SqlCommand cmd = DatabaseConnection.CreateCommand();
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.CommandText = "dbo.PerformBranchOption";
            cmd.Parameters.Clear();
            cmd.Parameters.Add("@ItemID", System.Data.SqlDbType.Int).Value = this.LanraZoItem.ItemID;
            // The item's lineage is sent together with its ID in a parameter declared at 255
            // characters. Both drop-down values go in parameters declared at 20 characters.
            cmd.Parameters.Add("@Lineage", System.Data.SqlDbType.VarChar, 255).Value  = this.LanraZoItem.Lineage;
            cmd.Parameters.Add("@SiteID", System.Data.SqlDbType.Int).Value = this.LanraZoPage.SiteID;
            cmd.Parameters.Add("@ApprovalLevelForBranch", System.Data.SqlDbType.VarChar, 20).Value = ApprovalLevelDropDownList.SelectedItem.Value;
            cmd.Parameters.Add("@RestrictedForBranch", System.Data.SqlDbType.VarChar, 20).Value = RestrictBranchDropDownList.SelectedItem.Value;
            if(DatabaseConnection.State == System.Data.ConnectionState.Closed)
                DatabaseConnection.Open();
            cmd.ExecuteNonQuery();
            // Eviction comes after the update so that cached copies do not keep serving the old
            // approval and restriction settings.
            LanraZo.LanraZoItem.RemoveFromCache(this.LanraZoItem);
            LanraZo.Modules.Content.BreadcrumbMenu.RemoveFromCache(this.LanraZoItem, this.LanraZoPage);
        }

        #endregion

    }
}
