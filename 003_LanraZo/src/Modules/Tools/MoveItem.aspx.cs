/*
 * Moves a content item under a new parent with dbo.MoveItem. The first load fills the item ID with
 * the current item's ID. On submit, the handler checks that both IDs are integers, that they
 * differ, and that both dropdowns have a choice. It stops at the first failure and shows that
 * check's message. After the procedure runs, its output bits report a missing item, a missing
 * parent or a move under the item's own descendant. Only when all three pass are the cached item,
 * base item and breadcrumb entries cleared for the moved item, its new parent and its old parent.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using LanraZo.Code.Controls;
using LanraZo.Modules.Content;

namespace LanraZo.Modules.Tools
{
	public class MoveItem : LanraZoBaseUserControl
	{
		protected System.Web.UI.WebControls.PlaceHolder PagesWereMovedPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder MoveOptionRequiredPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder ItemIDAndParentIDNeedToBeIntegersPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder ItemIDDoesNotExistPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder ParentIDDoesNotExistPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder ItemToMoveAParentOfNewParentPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder ItemToMoveAndParentMustBeDifferentPlaceHolder;
		protected System.Web.UI.WebControls.TextBox ItemIDTextBox;
		protected System.Web.UI.WebControls.TextBox ParentIDTextBox;
		protected System.Web.UI.WebControls.DropDownList MoveOptionDropDownList;
		protected System.Web.UI.WebControls.PlaceHolder SectionOptionRequiredPlaceHolder;
		protected System.Web.UI.WebControls.DropDownList SectionOptionDropDownList;
		protected System.Web.UI.WebControls.Button SubmitButton;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			this.SubmitButton.Click += new EventHandler(this.SubmitButton_Click);
		}


		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The prefill happens only on the first request, so an ID the user typed survives
			// postbacks.
			if (!this.IsPostBack)
			{ this.ItemIDTextBox.Text = this.LanraZoItem.ItemID.ToString(); }
		}
	
		private void SubmitButton_Click(object sender, EventArgs e)
		{
			// Both fields must parse as integers before anything else is checked. For example,
			// "12" and "" fail here.
			if (!Utility.IsInt(ItemIDTextBox.Text) || !Utility.IsInt(ParentIDTextBox.Text))
			{
				this.ItemIDAndParentIDNeedToBeIntegersPlaceHolder.Visible = true;
				return;
			}

			int itemID   = Convert.ToInt32(this.ItemIDTextBox.Text);
			int parentID = Convert.ToInt32(this.ParentIDTextBox.Text);
			
			// An item cannot become its own parent, so equal IDs stop before any database call.
			if (itemID == parentID)
			{
				this.ItemToMoveAndParentMustBeDifferentPlaceHolder.Visible = true;
				return;
			}
			if (this.MoveOptionDropDownList.SelectedItem.Value == String.Empty)
			{ 
				this.MoveOptionRequiredPlaceHolder.Visible = true;
				return;
			}
			if (this.SectionOptionDropDownList.SelectedItem.Value == String.Empty)
			{
				this.SectionOptionRequiredPlaceHolder.Visible = true;
				return;
			}

			SqlCommand command = this.DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.MoveItem";
			command.Parameters.Add("@SiteID",                           SqlDbType.Int).Value = this.LanraZoPage.SiteID;
			command.Parameters.Add("@ItemID",                           SqlDbType.Int).Value = itemID;
			command.Parameters.Add("@NewParentID",                      SqlDbType.Int).Value = parentID; 
			// A dropdown value of "1" sends true. Any other non-empty value sends false, and an
			// empty value was already rejected above.
			command.Parameters.Add("@MergeItemAndParent",               SqlDbType.Bit).Value = this.MoveOptionDropDownList.SelectedItem.Value == "1";
			command.Parameters.Add("@UseNewParentSectionID",            SqlDbType.Bit).Value = this.SectionOptionDropDownList.SelectedItem.Value == "1";

			SqlParameter doesItemExist = command.Parameters.Add("@DoesItemExist", SqlDbType.Bit);
			doesItemExist.Direction = ParameterDirection.Output;

			SqlParameter doesParentExist = command.Parameters.Add("@DoesParentExist", SqlDbType.Bit);
			doesParentExist.Direction = ParameterDirection.Output;

			SqlParameter isItemToMoveAParentOfNewParent = command.Parameters.Add("@IsItemToMoveAParentOfNewParent", SqlDbType.Bit);
			isItemToMoveAParentOfNewParent.Direction = ParameterDirection.Output;

			if (this.DatabaseConnection.State == ConnectionState.Closed)
			{ this.DatabaseConnection.Open(); }

			// The old parent ID is read before the move, so it still names the parent the item is
			// leaving, whose cached data must be cleared later.
			int oldParentID = LanraZoItem.GetLanraZoItem(itemID, this.LanraZoPage.SiteID, this.LanraZoPage).ParentID;
			command.ExecuteNonQuery();

			// The output bits are checked in order: the item must exist, then the parent must
			// exist, then the move must not create a cycle.
			if ((bool)doesItemExist.Value == false)
			{
				this.ItemIDDoesNotExistPlaceHolder.Visible = true;
				return;
			}
			if (Convert.ToBoolean(doesParentExist.Value) == false)
			{
				this.ParentIDDoesNotExistPlaceHolder.Visible = true;
				return;
			}

			// True when the new parent lies under the item being moved. That move would make the
			// item its own ancestor.
			if (Convert.ToBoolean(isItemToMoveAParentOfNewParent.Value) == true)
			{
				this.ItemToMoveAParentOfNewParentPlaceHolder.Visible = true;
				return;
			}

			// Remove the item and the parent from the cache
			// Also remove the cached breadcrumbs and submenu for:
			//    1) the parent being moved - it had its lineage modified, which resets the breadcrumbs 
			//    2) the new parent and the old one - they had their submenus modified
			this.PagesWereMovedPlaceHolder.Visible = true;

			// Both items are looked up only after a successful move, so their cached entries can
			// be removed.
			LanraZoItem itemBeingMoved = LanraZoItem.GetLanraZoItem(itemID,   this.LanraZoPage.SiteID, this.LanraZoPage);
			LanraZoItem newParentItem  = LanraZoItem.GetLanraZoItem(parentID, this.LanraZoPage.SiteID, this.LanraZoPage);

			LanraZoItem.RemoveFromCache(itemBeingMoved);
			BaseItem.RemoveFromCache(itemBeingMoved);
			BreadcrumbMenu.RemoveFromCache(itemBeingMoved, this.LanraZoPage);

			LanraZoItem.RemoveFromCache(newParentItem);
			BaseItem.RemoveFromCache(newParentItem);
			BreadcrumbMenu.RemoveFromCache(newParentItem, this.LanraZoPage);

			// The old parent is fetched from the ID saved before the move, and its cache entries
			// are cleared like the other two.
			LanraZoItem oldParentItem  = LanraZoItem.GetLanraZoItem(oldParentID, this.LanraZoPage.SiteID, this.LanraZoPage);
			LanraZoItem.RemoveFromCache(oldParentItem);
			BaseItem.RemoveFromCache(oldParentItem);
			BreadcrumbMenu.RemoveFromCache(oldParentItem, this.LanraZoPage);
		}
	}
}
