/*
 * Lists the items the current user may approve on this site, each followed by the entries waiting
 * for approval under it. OnLoad runs one stored procedure to collect those items as
 * ItemsToApproveCollection objects. It then reuses the same command once per item to fill that
 * item's ItemsToApprove list, and binds the whole list to the repeater. During binding, the
 * ItemCreated handler hides headings with nothing pending and sets _itemsNeedApproval. OnLoad
 * reads that flag after DataBind to choose between the repeater and the empty-list placeholder.
 * ShowData and GetUserLink turn the bound objects into display text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.Tools
{
	public class ViewUnapprovedItems : LanraZoBaseUserControl 
	{
		protected System.Web.UI.WebControls.Repeater ItemsToApproveRepeater;
		protected System.Web.UI.WebControls.PlaceHolder NoItemsToApprovePlaceHolder;

		private System.Collections.IList _itemsToApproveList;
		/// <summary>
		/// Set to true by ItemsToApproveRepeater_ItemCreated when any bound heading has pending
		/// entries, so its value only means something after DataBind has run.
		/// </summary>
		private bool _itemsNeedApproval;

		public ViewUnapprovedItems()
		{
			// Starting at false makes an empty result show NoItemsToApprovePlaceHolder.
			_itemsNeedApproval = false;
		}
		
		#region Page Event Handlers

		protected override void OnInit(EventArgs e)
		{
			base.OnInit (e);
			// This must be attached before OnLoad calls DataBind, because binding raises
			// ItemCreated once per row and the visibility flag depends on it.
			ItemsToApproveRepeater.ItemCreated += new RepeaterItemEventHandler(ItemsToApproveRepeater_ItemCreated);
		}

		protected override void OnLoad(EventArgs e)
		{
			// This is a list of Sections that need approval
			base.OnLoad (e);
			// Declared outside the try so the finally can close whichever reader is open if a read
			// or cast throws partway through.
			SqlDataReader dataReader = null;
			try
			{
				SqlCommand command = DatabaseConnection.CreateCommand();
				command.CommandText = "dbo.GetItemsWithApprovalAuthorityForUser";
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.Clear();
				// @SiteID, @UserID
				command.Parameters.Add("@SiteID", SqlDbType.Int).Value = LanraZoPage.SiteID;
				command.Parameters.Add("@UserID", SqlDbType.Int).Value =  LanraZoUser.UserID;

				// The connection is shared by the page and may already be open, so it is opened
				// only when closed and is not closed here.
				if (DatabaseConnection.State == ConnectionState.Closed)
				{
					DatabaseConnection.Open();
				}
				dataReader = command.ExecuteReader();

				_itemsToApproveList = new ArrayList();
				while (dataReader.Read())
				{
					// These four columns are cast directly, so a DBNull in any of them throws
					// InvalidCastException.
					_itemsToApproveList.Add(new ItemsToApproveCollection((int)dataReader["ItemID"], (string)dataReader["Lineage"], (string)dataReader["Title"], (string)dataReader["SectionName"]));
				}
				// The reader must be closed before the same connection runs the per-item command
				// below, since an open reader blocks further commands on that connection.
				dataReader.Close();

				// Each pass reuses one command object, which is why the procedure name and
				// parameters are reset every time.
				foreach (ItemsToApproveCollection item in _itemsToApproveList)
				{
					command.CommandText = "dbo.GetItemsThatNeedApproval";
					command.CommandType = CommandType.StoredProcedure;
					command.Parameters.Clear();
					// @SiteID, @ItemID, @Lineage, @UserAuthority
					command.Parameters.Add("@SiteID", SqlDbType.Int).Value = LanraZoPage.SiteID;
					command.Parameters.Add("@ItemID", SqlDbType.Int).Value = item.ItemID;
					// For the site root itself the lineage sent is ",". Otherwise the item's ID is
					// appended to its lineage, e.g. Lineage ",1,5," with ItemID 12 gives
					// ",1,5,12".
					command.Parameters.Add("@Lineage", SqlDbType.NVarChar, 255).Value = (item.ItemID == LanraZoPage.SiteID ? ",": item.Lineage + item.ItemID);
					// The authority lookup always uses lineage plus ID, even in the site-root case
					// where @Lineage was sent as ",".
					command.Parameters.Add("@UserAuthority", SqlDbType.Int).Value = LanraZoUser.GetAuthorityForLineage(item.Lineage + item.ItemID);
					dataReader = command.ExecuteReader();

					while (dataReader.Read())
					{
						// UserID and the two name columns are kept as plain objects so that DBNull
						// survives to GetUserLink.
						item.ItemsToApprove.Add(
							new ItemToApprove(
							(int)dataReader["ItemID"], 
							(string)dataReader["Title"], 
							(DateTime)dataReader["PostDate"], 
							(string)dataReader["ApprovalType"], 
							(string)dataReader["Status"],
							dataReader["UserID"],
							dataReader["FirstName"],
							dataReader["LastName"]));
					}
					// Closed on every pass so the next ExecuteReader can run. The later Close in
					// finally then does nothing on an already-closed reader.
					dataReader.Close();
				}

				ItemsToApproveRepeater.DataSource = _itemsToApproveList;
				ItemsToApproveRepeater.DataBind();
			}
			finally
			{
				if (dataReader != null)
				{
					dataReader.Close();
				}
			}
			
			// This must come after DataBind, because only ItemCreated sets the flag. With no rows
			// at all it stays false.
			ItemsToApproveRepeater.Visible = (_itemsNeedApproval == true);
			NoItemsToApprovePlaceHolder.Visible = (_itemsNeedApproval == false);
		}

		#endregion
		#region Page Display Methods
		
		/// <summary>
		/// Picks a value by key. "Heading" and "ItemsToApprove" expect an ItemsToApproveCollection,
		/// and the other keys expect an ItemToApprove, so a wrong object type throws
		/// InvalidCastException. An unknown key throws ApplicationException. For Heading, Title
		/// "News" with Section "Sports" gives "News / Sports", and equal values are shown once.
		/// </summary>
		protected object ShowData(object data, string valueToGet)
		{
			if (valueToGet == "Heading") {
				ItemsToApproveCollection item = (ItemsToApproveCollection)data;
				if (item.Title == item.Section) {
					return item.Title;
				}
				else {
					return item.Title + " / " + item.Section;
				}
			}
			else if (valueToGet == "ItemsToApprove")
				return ((ItemsToApproveCollection)data).ItemsToApprove;
			else if (valueToGet == "ItemID")
				return ((ItemToApprove)data).ItemID;
			else if (valueToGet == "Title")
				return ((ItemToApprove)data).Title;
			else if (valueToGet == "PostDate")
				return ((ItemToApprove)data).PostDate.ToShortDateString();
			else if (valueToGet == "ApprovalType")
				return ((ItemToApprove)data).ApprovalLevel;
			else if (valueToGet == "Status")
				return ((ItemToApprove)data).Status;
			else
				throw new System.ApplicationException("The value for valueToGet = " + valueToGet + " is not valid for the method ShowData");
		}
		
		/// <summary>
		/// Returns a staff directory link for the poster, or an empty string when UserID is DBNull.
		/// The names are HTML-encoded, and "&amp;amp;" is used because the URL ends up inside an
		/// HTML attribute.
		/// </summary>
		protected string GetUserLink(object data)
		{
			ItemToApprove item = data as ItemToApprove;
			if (item == null) {
				throw new ArgumentException("The parameter data needs to be a ItemToApprove object for the method GetUserLink", "data");
			}

			if (!Convert.IsDBNull(item.UserID))
				return "<a href=\"" + LanraZoPage.GetUrl("StaffDirectory", "ViewStaff") + "&amp;userid=" + item.UserID + "\">" + Server.HtmlEncode(item.FirstName + " " + item.LastName) + "</a>";
			else
				return String.Empty;
		}

		#endregion
		#region Event Handlers

		private void ItemsToApproveRepeater_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			// A heading row with an empty ItemsToApprove list is hidden. Any visible row sets the
			// flag OnLoad uses afterwards.
			e.Item.Visible = ((IList)ShowData(e.Item.DataItem, "ItemsToApprove")).Count > 0;

			if (e.Item.Visible) {
				_itemsNeedApproval = true;
			}
		}

		#endregion

		#region Local classes and structs

		/// <summary>
		/// One item the user can approve. Title and Section build the heading, and ItemsToApprove
		/// is filled by the second query in OnLoad.
		/// </summary>
		private class ItemsToApproveCollection
		{
			public ItemsToApproveCollection(int itemID, string lineage, string title, string section)
			{
				_itemID = itemID;
				_lineage = lineage;
				_title = title;
				_section = section;
				// The list starts empty rather than null, so ItemCreated can count it even when
				// the second query returns no rows.
				_itemsToApprove = new ArrayList();
			}

            private int _itemID;
			public int ItemID 
			{
				get { return _itemID; }
			}

			private string _lineage;
			public string Lineage 
			{
				get { return _lineage; }
			}

			private string _title;
			public string Title 
			{
				get { return _title; }
			}

			private string _section;
			public string Section 
			{
				get { return _section; }
			}

			private IList _itemsToApprove;
			public IList ItemsToApprove 
			{
				get { return _itemsToApprove; }
			}
		} // class ItemsToApproveCollection

		/// <summary>
		/// One entry awaiting approval. UserID, FirstName and LastName are typed object so they can
		/// hold DBNull.
		/// </summary>
		private class ItemToApprove
		{
			public ItemToApprove (int itemID, string title, DateTime postDate, string approvalLevel, string status, object userID, object firstName, object lastName)
			{
				_itemID = itemID;
				_title = title;
				_postDate = postDate;
				_approvalLevel = approvalLevel;
				_status = status;
				_userID = userID;
				_firstName = firstName;
				_lastName = lastName;
			}
			
			private int _itemID;
			public int ItemID 
			{
				get { return _itemID; }
			}

			private string _title;
			public string Title 
			{
				get { return _title; }
			}

			private DateTime _postDate;
			public DateTime PostDate 
			{
				get { return _postDate; }
			}
			
			private string _approvalLevel;
			public string ApprovalLevel 
			{
				get { return _approvalLevel; }
			}

			private string _status;
			public string Status
			{
				get { return _status; }
			}

			private object _userID;
			public object UserID
			{
				get { return _userID; }
			}

			private object _firstName;
			public object FirstName
			{
				get { return _firstName; }
			}

			private object _lastName;
			public object LastName
			{
				get { return _lastName; }
			}
		}

		#endregion
	}
}
