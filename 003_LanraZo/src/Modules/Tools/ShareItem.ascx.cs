/*
 * Shares an item from another site under the current item. OnInit wires the submit handler and
 * fills a drop-down with every site except the current one, sorted by name. On submit, the typed
 * item ID and the chosen source site go to dbo.ShareItem, with the current site and current item
 * as the new location. Four output flags come back, and the first failing check picks the single
 * error placeholder to show. The checks run in the order exists, in site, already shared, child
 * shared. The success placeholder appears only when all four pass.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace LanraZo.Modules.Tools {
	public class ShareItem : LanraZoBaseUserControl {
		//controls
		protected System.Web.UI.WebControls.PlaceHolder ItemAlreadySharedErrorPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder ChildAlreadySharedErrorPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder ItemDoesNotExistErrorPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder ItemNotInSiteErrorPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder PagesSharedPlaceHolder;
		protected System.Web.UI.WebControls.TextBox ItemIDTextBox;
		protected System.Web.UI.WebControls.CheckBox ShareChildPagesCheckBox;
		protected System.Web.UI.WebControls.Button SubmitButton;
		protected System.Web.UI.WebControls.DropDownList SiteDropDownList;

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			SubmitButton.Click += new EventHandler(SubmitButton_Click);

			//populate sites drop down
			SqlCommand cmd = DatabaseConnection.CreateCommand();
			// The current site is left out because it is the destination of the share.
			cmd.CommandText = "SELECT SiteID, Name FROM dbo.Site WHERE SiteID <> @SiteID ORDER BY Name ASC";
			cmd.Parameters.Add("@SiteID", SqlDbType.Int).Value = LanraZoPage.SiteID;

			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			SqlDataReader sqlReader = cmd.ExecuteReader();
			// With no other sites the list is never bound and stays empty.
			if (sqlReader.HasRows) {
				SiteDropDownList.DataSource = sqlReader;
				SiteDropDownList.DataValueField = "SiteID";
				SiteDropDownList.DataTextField = "Name";
				SiteDropDownList.DataBind();
			}
			// The reader is closed so the shared connection is free for the command run on submit,
			// since a connection without multiple active result sets allows only one open reader.
			sqlReader.Close();
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad (e);
		}

		//event handlers
		private void SubmitButton_Click(object sender, System.EventArgs e) {
			//shares an item using the stored procedure, shows notifications of errors or sharing
			SqlCommand cmd = DatabaseConnection.CreateCommand();
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.CommandText = "dbo.ShareItem";
			// The ID comes from free text, so Utility.GetInt decides what a non-numeric entry
			// becomes.
			cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = Utility.GetInt(ItemIDTextBox.Text);
			cmd.Parameters.Add("@OriginalSiteID", SqlDbType.Int).Value = Utility.GetInt(SiteDropDownList.SelectedValue);
			cmd.Parameters.Add("@NewSiteID", SqlDbType.Int).Value = LanraZoPage.SiteID;
			// The current item becomes the parent of the shared item in this site.
			cmd.Parameters.Add("@NewParentID", SqlDbType.Int).Value = LanraZoItem.ItemID;
			cmd.Parameters.Add("@ShareChildPages", SqlDbType.Bit).Value = ShareChildPagesCheckBox.Checked;
			cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = LanraZoUser.UserID;

			// The four output flags are filled by the procedure and can be read once
			// ExecuteNonQuery returns.
			SqlParameter doesItemExistParameter = cmd.Parameters.Add("@DoesItemExist", SqlDbType.Bit);
			doesItemExistParameter.Direction = ParameterDirection.Output;

			SqlParameter isItemInSiteParameter = cmd.Parameters.Add("@IsItemInSite", SqlDbType.Bit);
			isItemInSiteParameter.Direction = ParameterDirection.Output;

			SqlParameter isItemSharedParameter = cmd.Parameters.Add("@IsItemShared", SqlDbType.Bit);
			isItemSharedParameter.Direction = ParameterDirection.Output;

			SqlParameter isChildSharedParameter = cmd.Parameters.Add("@IsChildShared", SqlDbType.Bit);
			isChildSharedParameter.Direction = ParameterDirection.Output;

			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			cmd.ExecuteNonQuery();

			// The else-if chain lets only one message show. For example, if the item exists and is
			// in the chosen site but both it and a child are already shared, only the
			// item-already-shared placeholder appears.
			if (!Utility.GetBoolean(doesItemExistParameter.Value)) {
				ItemDoesNotExistErrorPlaceHolder.Visible = true;
			}
			else if (!Utility.GetBoolean(isItemInSiteParameter.Value)) {
				ItemNotInSiteErrorPlaceHolder.Visible = true;
			}
			else if (Utility.GetBoolean(isItemSharedParameter.Value)) {
				ItemAlreadySharedErrorPlaceHolder.Visible = true;
			}
			else if (Utility.GetBoolean(isChildSharedParameter.Value)) {
				ChildAlreadySharedErrorPlaceHolder.Visible = true;
			}
			else {
				PagesSharedPlaceHolder.Visible = true;
			}
		}
	}
}
