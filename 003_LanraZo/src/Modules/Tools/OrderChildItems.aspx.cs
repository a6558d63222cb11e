/*
 * Lets users with enough authority reorder the children of the current item. On the first
 * authorized request, GetChildPageOrder fills the repeater. Save rebuilds the posted ID and order
 * pairs into a table, sends them to SaveChildItemOrder as XML, clears the item's breadcrumb and
 * links caches, and redirects back to the same URL so the new order is reloaded. Cancel returns to
 * the item's page.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LanraZo.Code.Controls;
using LanraZo.Modules.Content;

namespace LanraZo.Modules.Tools
{
	public class OrderChildItems : LanraZoBaseUserControl
	{
		protected System.Web.UI.WebControls.Repeater ChildPageOrderRepeater;
		protected System.Web.UI.WebControls.Button SaveButton;
		protected System.Web.UI.WebControls.Button CancelButton;
		protected System.Web.UI.WebControls.PlaceHolder HasChildrenPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder NoChildrenPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder NotAuthorizedToViewPagePlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder AuthorizedToViewPagePlaceHolder;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			this.SaveButton.Click += new EventHandler(this.SaveButton_Click);
			this.CancelButton.Click += new EventHandler(this.CancelButton_Click);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Authority below 3 only swaps which placeholder is visible, and the child list is
			// never loaded. For example, a user with authority 2 sees the not-authorized message.
			if (this.LanraZoPage.UserAuthority < 3)
			{
				this.NotAuthorizedToViewPagePlaceHolder.Visible = true;
				this.AuthorizedToViewPagePlaceHolder.Visible = false;
			}
			else
			{
				this.NotAuthorizedToViewPagePlaceHolder.Visible = false;
				this.AuthorizedToViewPagePlaceHolder.Visible = true;

				if (!this.IsPostBack)
				{ this.InitializeChildOrder(); }
			}
		}

		private void InitializeChildOrder()
		{
			SqlDataReader dataReader = null;
			try
			{
				SqlCommand command = this.DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.GetChildPageOrder";
				command.Parameters.Clear();
				command.Parameters.Add("@ItemID", SqlDbType.Int).Value = this.LanraZoItem.ItemID;
				command.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;

				if (this.DatabaseConnection.State == ConnectionState.Closed)
				{ this.DatabaseConnection.Open(); }

				dataReader = command.ExecuteReader(CommandBehavior.SingleResult);
				this.ChildPageOrderRepeater.DataSource = dataReader;
				this.ChildPageOrderRepeater.DataBind();
			}
			finally
			{
				if (dataReader != null)
				{ dataReader.Close(); }
			}

			// These two placeholders are always opposite each other, and which one shows depends
			// on whether the reader returned any rows.
			this.HasChildrenPlaceHolder.Visible = !(this.ChildPageOrderRepeater.Items.Count == 0);
			this.NoChildrenPlaceHolder.Visible  = this.ChildPageOrderRepeater.Items.Count == 0;
		}
		
		private void SaveButton_Click(object sender, EventArgs e)
		{
			// Create a RequestFormDataTable object to make processing the call for the proc easier
			RequestFormDataTable dataTable = new RequestFormDataTable();
			dataTable.Columns.Add(new RequestFormDataColumn("ItemID",  "ItemID", "Item",  "id",    typeof(System.Int32),   false, null));
			dataTable.Columns.Add(new RequestFormDataColumn("Order",   "Order",  "Order", "order", typeof(System.Int32),   false, null));
			// Each posted item's ID and order value becomes a row, and GetXML turns those rows
			// into a root element with one item element for each row.
			dataTable.Initialize(Request.Form);

			// Save the order of the child items
			SqlCommand command = this.DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.SaveChildItemOrder";
			command.Parameters.Clear();
			command.Parameters.Add("@SiteID",   SqlDbType.Int).Value = this.LanraZoPage.SiteID;
			command.Parameters.Add("@ItemID",   SqlDbType.Int).Value = this.LanraZoItem.ItemID;
			command.Parameters.Add("@OrderXML", SqlDbType.Text).Value = dataTable.GetXML("root", "item");

			if (this.LanraZoPage.DatabaseConnection.State == ConnectionState.Closed)
			{ this.LanraZoPage.DatabaseConnection.Open(); }

			command.ExecuteNonQuery();

			BreadcrumbMenu.RemoveFromCache(this.LanraZoItem, this.LanraZoPage);
			Links.RemoveFromCache(this.LanraZoItem, this.LanraZoPage); 

			// Redirecting to the same URL makes the next request a fresh GET, so the saved order
			// is reloaded from the database and the form is not posted again.
			Response.Redirect(Request.Url.ToString());
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{ Response.Redirect("page.aspx?item=" + this.LanraZoItem.ItemID); }
	}
}
