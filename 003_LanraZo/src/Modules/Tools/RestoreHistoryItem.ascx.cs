/*
 * Rolls an item back to a saved history version named by the ItemHistoryID query string. OnInit
 * redirects when that id is zero and stops silently for users outside the content admin group. It
 * also stops with a message when the item is locked. Otherwise GetItemHistoryInformation loads the
 * history row into private fields, and the row must belong to the current item. The stored title,
 * summary, keywords and content then go to Editor.SaveItem, while every other argument comes from
 * the current item and its edit information. On success the item is dropped from the cache and the
 * browser returns to the item's page.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LanraZo.Modules.Editor;

namespace LanraZo.Modules.Tools {
	public class RestoreHistoryItem : LanraZoBaseUserControl {
		//controls
		protected System.Web.UI.WebControls.PlaceHolder ItemIsLockedPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder ItemIDAndItemIDForItemHistoryRecordDoNotMatchPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder AnUnknownErrorOccuredWhileRollingBackTheItemPlaceHolder;

		//member variables
		private int _itemHistoryID;
		private int _itemIDForItemHistoryRecord;
		private string _title;
		private string _summary;
		private string _keywords;
		private string _content;

		/// <summary>
		/// These defaults matter when the history query returns no row: the fields keep them, so
		/// the match check compares 0 against the current item ID.
		/// </summary>
		public RestoreHistoryItem() {
			_itemHistoryID = 0;
			_itemIDForItemHistoryRecord = 0;
			_title = string.Empty;
			_summary = string.Empty;
			_keywords = string.Empty;
			_content = string.Empty;
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			_itemHistoryID = Utility.GetInt(Request.QueryString["ItemHistoryID"]);
			// Response.Redirect with one argument ends the request, so the rest of OnInit does not
			// run for a zero id.
			if (_itemHistoryID == 0)
				Response.Redirect(LanraZoPage.GetUrl("Content", "ContentItem", false));

			//security check
			if (!LanraZoUser.IsInGroup(LanraZoSiteConfig.GetGroupID("Content", "LanraZoAdmin")))
				return;

			//check to make sure the item isn't locked
			GetItemToEdit getItemToEdit = new GetItemToEdit(LanraZoPage.SiteID, LanraZoItem.ItemID, LanraZoUser.UserID, LanraZoItem.TypeID);
			// Besides the lock flag, this object supplies the hidden, restricted, event and
			// external content values passed to SaveItem below, so it must be loaded before the
			// save.
			getItemToEdit.GetInformationFromDatabase(DatabaseConnection, false);

			if (getItemToEdit.IsItemLocked) {
				ItemIsLockedPlaceHolder.Visible = true;
				return;
			}

			GetItemHistoryInformation();

			// A history id taken from a different item's history is refused here rather than
			// overwriting this item with another item's content.
			if (_itemIDForItemHistoryRecord != LanraZoItem.ItemID) {
				ItemIDAndItemIDForItemHistoryRecordDoNotMatchPlaceHolder.Visible = true;
			}
			else { //everything checks out, update the item properties
				SaveItemReturnValues saveItemReturnValues = Editor.Editor.SaveItem(
					DatabaseConnection,
					LanraZoItem.ItemID,
					LanraZoPage.SiteID,
					LanraZoItem.ParentID,
					LanraZoItem.TypeID,
					LanraZoUser.UserID,
					LanraZoPage.UserAuthority,
					_title,
					_summary,
					_keywords,
					_content,
					LanraZoItem.PostDate,
					LanraZoItem.ExpireDate,
					LanraZoItem.ScopeTypeID,
					LanraZoItem.ApprovalLevel,
					(LanraZoItem.HasDraft ? (object)LanraZoItem.ApprovalLevel : DBNull.Value),
					LanraZoItem.RequiredApprovalLevel,
					getItemToEdit.Hidden,
					getItemToEdit.Restricted,
					getItemToEdit.EventStartDate,
					getItemToEdit.EventEndDate,
					getItemToEdit.EventLocation,
					getItemToEdit.EventContactName,
					getItemToEdit.EventContactPhone,
					getItemToEdit.EventContactPhoneType,
					getItemToEdit.EventContactEmail,
					getItemToEdit.ExternalContentURL,
					getItemToEdit.ExternalContentType
				);

				// On failure the cache is left as is and the page stays, showing only the error
				// placeholder.
				if (saveItemReturnValues.DidErrorOccur) {
					AnUnknownErrorOccuredWhileRollingBackTheItemPlaceHolder.Visible = true;
				}
				else {
					//clear this page out of the cache
					LanraZoItem.RemoveFromCache(LanraZoItem);

					// The redirect ends the request, so the cache removal has to come before it.
					Response.Redirect("page.aspx?item=" + LanraZoItem.ItemID);
				}
			}
		}

		/// <summary>
		/// Reads only the first row returned. With no row, the fields keep their constructor
		/// defaults.
		/// </summary>
		private void GetItemHistoryInformation() {
			// It starts as null so the finally block can tell whether a reader was ever opened.
			SqlDataReader dr = null;
			try {
				SqlCommand cmd = DatabaseConnection.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "dbo.GetItemHistory";
				
				cmd.Parameters.Clear();
				cmd.Parameters.Add("@ItemHistoryID", SqlDbType.BigInt).Value = _itemHistoryID;

				// The connection is shared with the rest of the control and is opened only if
				// needed. It is not closed here.
				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();

				dr = cmd.ExecuteReader();
				if (dr.Read()) {
					_itemIDForItemHistoryRecord = Convert.ToInt32(dr["ItemID"]);
					_title = Convert.ToString(dr["Title"]);
					_summary = Convert.ToString(dr["Summary"]);
					_keywords = Convert.ToString(dr["Keywords"]);
					_content = Convert.ToString(dr["Content"]);
				}
			}
			finally {
				if (dr != null)
					dr.Close();
			}
		}
	}
}
