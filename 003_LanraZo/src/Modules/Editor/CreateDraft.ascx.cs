/*
 * Decides, when an editor opens an item, whether a new draft may be started, then either shows one
 * of three explanatory placeholders or creates the draft and redirects to the editing page. OnInit
 * calls one stored procedure that reports, through output parameters, whether a draft exists, who
 * holds a lock and until when, and whether the item is approved. Only when none of these blocks
 * the request does it call CreateDraftForItem, which copies the item into a new draft row and
 * evicts the item from cache. The lock holder's details are kept in the public properties.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.Editor
{
	public class CreateDraft : LanraZoBaseUserControl
	{
		protected PlaceHolder ItemAlreadyHasDraftPlaceHolder;
		protected PlaceHolder ItemIsLockedPlaceHolder;
		protected PlaceHolder ItemIsNotApprovedPlaceHolder;
		private int _userID;
		private string _firstName;
		private string _lastName;
		private DateTime _expirationDate;
		#region Public Properties 
		public CreateDraft()
		{
			// Int32.MinValue and the empty names mean no lock holder; these values stay unless
			// OnInit finds the item locked.
			UserID = Int32.MinValue;
			FirstName = string.Empty;
			LastName = string.Empty;
			ExpirationDate = DateTime.Now;
		}
		
		public int UserID
		{
			get { return _userID; }
			set { _userID = value; }
		}

		public string FirstName
		{
			get { return _firstName; }
			set { _firstName = value; }
		}

		public string LastName
		{
			get { return _lastName; }
			set { _lastName = value; }
		}

		public DateTime ExpirationDate
		{
			get { return _expirationDate; }
			set { _expirationDate = value; }
		}
		#endregion

		/// <summary>
		/// The outcome is settled during Init, before later page events. The checks run in a fixed
		/// order: an existing draft wins over a lock, and a lock wins over a missing approval. For
		/// example, an unapproved item that is also locked shows only the locked message.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{				
			base.OnInit(e);
			
			SqlCommand sqlCommand = DatabaseConnection.CreateCommand();
			sqlCommand.CommandType = CommandType.StoredProcedure;
			sqlCommand.CommandText = "dbo.CanDraftBeCreated";
			sqlCommand.Parameters.Clear();
			sqlCommand.Parameters.Add("@ItemID", SqlDbType.Int).Value = LanraZoItem.ItemID;
			// Every value except the item id comes back as an output. The procedure must set both
			// bit outputs, because they are cast straight to Boolean below.
			SqlParameter userId = sqlCommand.Parameters.Add("@UserID", SqlDbType.Int);
			userId.Direction = ParameterDirection.Output;
			SqlParameter firstName = sqlCommand.Parameters.Add("@FirstName", SqlDbType.NVarChar, 50);
			firstName.Direction = ParameterDirection.Output;
			SqlParameter lastName = sqlCommand.Parameters.Add("@LastName", SqlDbType.NVarChar, 50);
			lastName.Direction = ParameterDirection.Output;
			SqlParameter expirationDate = sqlCommand.Parameters.Add("@ExpirationDate", SqlDbType.DateTime);
			expirationDate.Direction = ParameterDirection.Output;
			SqlParameter isItemApproved = sqlCommand.Parameters.Add("@IsItemApproved", SqlDbType.Bit);
			isItemApproved.Direction = ParameterDirection.Output;
			SqlParameter doesItemHaveDraft = sqlCommand.Parameters.Add("@DoesItemHaveDraft",  SqlDbType.Bit);
			doesItemHaveDraft.Direction = ParameterDirection.Output;

			// The connection is opened only if it is closed and is left open, so
			// CreateDraftForItem can reuse it.
			if (DatabaseConnection.State == ConnectionState.Closed) DatabaseConnection.Open();
			sqlCommand.ExecuteNonQuery();
			
			if ((Boolean) doesItemHaveDraft.Value)
			{
				//	draft already exists and user should just edit it
				ItemAlreadyHasDraftPlaceHolder.Visible = true;
			}
			else if (! Convert.IsDBNull(userId.Value))
			{
				// A non-null user id means someone holds the lock. The name and expiry outputs are
				// then cast with no null check, so the procedure must fill them too.
				ItemIsLockedPlaceHolder.Visible = true;
				UserID = (int) userId.Value;
				FirstName = (String) firstName.Value;
				LastName = (string) lastName.Value;
				ExpirationDate = (DateTime) expirationDate.Value;
			}
			else if (! (Boolean) isItemApproved.Value)
			{
				ItemIsNotApprovedPlaceHolder.Visible = true;
			}
			else
			{
				//	can create a draft - all checks passed (item is not already locked and is approved)
				CreateDraftForItem();
				Response.Redirect(LanraZoPage.GetUrl("Editor", "EditItem", false));
			}
		}

		/// <summary>
		/// Reads the item's current fields through GetItemToEdit and writes them with
		/// dbo.InsertItemDraft as a draft that still needs to be submitted for approval. The draft
		/// is owned by the current user and stamped with the server's local time.
		/// </summary>
		private void CreateDraftForItem()
		{
			GetItemToEdit itemToEdit = new GetItemToEdit(LanraZoPage.SiteID, LanraZoItem.ItemID, LanraZoUser.UserID, LanraZoItem.TypeID);
			itemToEdit.GetInformationFromDatabase(DatabaseConnection, true);

			SqlCommand sqlCommand = DatabaseConnection.CreateCommand();
			sqlCommand.CommandType = CommandType.StoredProcedure;
			sqlCommand.CommandText = "dbo.InsertItemDraft";
			sqlCommand.Parameters.Clear();
			SqlParameter wasDraftCreated = sqlCommand.Parameters.Add("@WasDraftCreated", SqlDbType.Bit);
			wasDraftCreated.Direction = ParameterDirection.Output;
			// Passed as false because OnInit has already found that no draft exists.
			sqlCommand.Parameters.Add("@CheckForDraft", SqlDbType.Bit).Value = false;
			sqlCommand.Parameters.Add("@ItemID", SqlDbType.Int).Value = LanraZoItem.ItemID;
			sqlCommand.Parameters.Add("@IsEvent", SqlDbType.Bit).Value = (LanraZoItem.Type == ItemType.Event);
			sqlCommand.Parameters.Add("@IsExternalContent", SqlDbType.Bit).Value = (LanraZoItem.Type == ItemType.ExternalContent);
			sqlCommand.Parameters.Add("@ItemTypeID", SqlDbType.Int).Value = LanraZoItem.TypeID;
			sqlCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 100).Value = itemToEdit.Title;
			sqlCommand.Parameters.Add("@Summary", SqlDbType.NVarChar, 500).Value = itemToEdit.Summary;
			sqlCommand.Parameters.Add("@Keywords", SqlDbType.NText).Value = itemToEdit.Keywords;
			sqlCommand.Parameters.Add("@Content", SqlDbType.NText).Value = itemToEdit.Content;
			sqlCommand.Parameters.Add("@DraftApprovalTypeID", SqlDbType.Int).Value = (int) DraftApprovalType.NeedsToBeSubmittedForApproval;
			sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = LanraZoUser.UserID;
			sqlCommand.Parameters.Add("@CurrentDateTime", SqlDbType.DateTime).Value = DateTime.Now;
			
			// Event and external-content fields are added only for their own item type, so other
			// types send none of these parameters.
			if (LanraZoItem.Type == ItemType.Event)
			{
				sqlCommand.Parameters.Add("@EventStartDate", SqlDbType.DateTime).Value = itemToEdit.EventStartDate;
				sqlCommand.Parameters.Add("@EventEndDate", SqlDbType.DateTime).Value = itemToEdit.EventEndDate;
				sqlCommand.Parameters.Add("@EventLocation", SqlDbType.NVarChar, 255).Value = itemToEdit.EventLocation;
				sqlCommand.Parameters.Add("@EventContactName", SqlDbType.NVarChar, 100).Value = itemToEdit.EventContactName;
				sqlCommand.Parameters.Add("@EventContactPhone", SqlDbType.NVarChar, 10).Value = itemToEdit.EventContactPhone;
				sqlCommand.Parameters.Add("@EventContactPhoneType", SqlDbType.NVarChar, 20).Value = itemToEdit.EventContactPhoneType;
				sqlCommand.Parameters.Add("@EventContactEmail", SqlDbType.NVarChar, 100).Value = itemToEdit.EventContactEmail;
			}
			if (LanraZoItem.Type == ItemType.ExternalContent)
			{
				sqlCommand.Parameters.Add("@ExternalContentUrl", SqlDbType.NVarChar, 255).Value = itemToEdit.ExternalContentURL;
				sqlCommand.Parameters.Add("@ExternalContentType", SqlDbType.NVarChar, 20).Value = itemToEdit.ExternalContentType;
			}
			
			// If the insert throws, the exception leaves before the cache eviction and before the
			// redirect in OnInit.
			sqlCommand.ExecuteNonQuery();
			
			//	remove cached item
			LanraZo.LanraZoItem.RemoveFromCache(LanraZoItem);
		}
	}
}
