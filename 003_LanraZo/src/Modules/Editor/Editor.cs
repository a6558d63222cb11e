/*
 * Reads and saves content items through stored procedures on a connection the caller supplies.
 * GetItemToEdit keeps the item's keys from its constructor and copies one result row into its
 * public fields. Editor.SaveItem sends all of an item's fields in one call, then evicts the item
 * from two caches, and reports SQL failures through SaveItemReturnValues rather than by throwing.
 * Neither class closes the connection, so the caller owns it.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace LanraZo.Modules.Editor
{
	public enum DraftApprovalType
	{
		NeedsToBeSubmittedForApproval = 1
	}

	public class SaveItemReturnValues
	{
		/// <summary>
		/// Set only when SaveItem catches a SqlException; an exception of any other type still
		/// reaches the caller.
		/// </summary>
		public bool DidErrorOccur;
	}

	/// <summary>
	/// The editable content of an item (its draft when there is one), read for a user who
	/// may lock the item for editing.
	/// </summary>
	public class GetItemToEdit
	{
		private int _siteID;
		private int _itemID;
		private int _userID;
		private int _typeID;

		public string Title, Summary, Keywords, Content;
		public bool Hidden, Restricted, IsItemLocked;
		/// <summary>
		/// The event dates start as DBNull and later take the raw column values, so each holds
		/// either a date or DBNull and can go straight into SaveItem's object parameters.
		/// </summary>
		public object EventStartDate = DBNull.Value, EventEndDate = DBNull.Value;
		public string EventLocation, EventContactName, EventContactPhone, EventContactPhoneType, EventContactEmail;
		public string ExternalContentURL, ExternalContentType;

		public GetItemToEdit(int siteID, int itemID, int userID, int typeID)
		{
			_siteID = siteID;
			_itemID = itemID;
			_userID = userID;
			_typeID = typeID;
		}

		/// <summary>
		/// Reads the item; with lockItem the item is locked for the user unless another user
		/// holds the lock (IsItemLocked).
		/// </summary>
		public void GetInformationFromDatabase(SqlConnection connection, bool lockItem)
		{
			SqlCommand command = connection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.GetItemToEdit";
			command.Parameters.Add("@SiteID", SqlDbType.Int).Value = _siteID;
			command.Parameters.Add("@ItemID", SqlDbType.Int).Value = _itemID;
			command.Parameters.Add("@UserID", SqlDbType.Int).Value = _userID;
			command.Parameters.Add("@ItemTypeID", SqlDbType.Int).Value = _typeID;
			command.Parameters.Add("@LockItem", SqlDbType.Bit).Value = lockItem;

			// The reader is opened without CloseConnection, so the connection stays open after the
			// read, and closing it is the caller's job.
			if (connection.State == ConnectionState.Closed) connection.Open();
			SqlDataReader reader = command.ExecuteReader();
			try
			{
				// With no row, every field keeps its default (null strings, false flags, DBNull
				// dates); returning here still runs the finally block that closes the reader.
				if (!reader.Read()) return;
				// Convert.ToString turns a NULL column (DBNull) into an empty string, so the text
				// fields are never null once a row has been read.
				Title = Convert.ToString(reader["Title"]);
				Summary = Convert.ToString(reader["Summary"]);
				Keywords = Convert.ToString(reader["Keywords"]);
				Content = Convert.ToString(reader["Content"]);
				// Convert.ToBoolean throws on DBNull, so the three flag columns must be non-NULL
				// in the row.
				Hidden = Convert.ToBoolean(reader["Hidden"]);
				Restricted = Convert.ToBoolean(reader["Restricted"]);
				IsItemLocked = Convert.ToBoolean(reader["IsItemLocked"]);
				EventStartDate = reader["EventStartDate"];
				EventEndDate = reader["EventEndDate"];
				EventLocation = Convert.ToString(reader["EventLocation"]);
				EventContactName = Convert.ToString(reader["EventContactName"]);
				EventContactPhone = Convert.ToString(reader["EventContactPhone"]);
				EventContactPhoneType = Convert.ToString(reader["EventContactPhoneType"]);
				EventContactEmail = Convert.ToString(reader["EventContactEmail"]);
				ExternalContentURL = Convert.ToString(reader["ExternalContentURL"]);
				ExternalContentType = Convert.ToString(reader["ExternalContentType"]);
			}
			finally
			{
				reader.Close();
			}
		}
	}

	public class Editor
	{
		/// <summary>
		/// Saves an item's fields (a new version of the item; the old one goes to its history)
		/// and takes the item out of the caches that show it.
		/// </summary>
		public static SaveItemReturnValues SaveItem(SqlConnection connection, int itemID, int siteID, int parentID, int typeID, int userID, int userAuthority,
			string title, string summary, string keywords, string content, DateTime postDate, DateTime expireDate, int scopeTypeID, int approvalLevel,
			object draftApprovalLevel, int requiredApprovalLevel, bool hidden, bool restricted, object eventStartDate, object eventEndDate,
			string eventLocation, string eventContactName, string eventContactPhone, string eventContactPhoneType, string eventContactEmail,
			string externalContentURL, string externalContentType)
		{
			SaveItemReturnValues returnValues = new SaveItemReturnValues();
			SqlCommand command = connection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.SaveItem";
			command.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;
			command.Parameters.Add("@SiteID", SqlDbType.Int).Value = siteID;
			command.Parameters.Add("@ParentID", SqlDbType.Int).Value = parentID;
			command.Parameters.Add("@ItemTypeID", SqlDbType.Int).Value = typeID;
			command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
			command.Parameters.Add("@UserAuthority", SqlDbType.Int).Value = userAuthority;
			command.Parameters.Add("@Title", SqlDbType.NVarChar, 100).Value = title;
			command.Parameters.Add("@Summary", SqlDbType.NVarChar, 500).Value = summary;
			command.Parameters.Add("@Keywords", SqlDbType.NText).Value = keywords;
			command.Parameters.Add("@Content", SqlDbType.NText).Value = content;
			command.Parameters.Add("@PostDate", SqlDbType.DateTime).Value = postDate;
			command.Parameters.Add("@ExpireDate", SqlDbType.DateTime).Value = expireDate;
			command.Parameters.Add("@ScopeTypeID", SqlDbType.Int).Value = scopeTypeID;
			command.Parameters.Add("@ApprovalLevel", SqlDbType.Int).Value = approvalLevel;
			// Declared as object, like the event dates, so DBNull.Value can be sent for a NULL
			// draft approval level.
			command.Parameters.Add("@DraftApprovalLevel", SqlDbType.Int).Value = draftApprovalLevel;
			command.Parameters.Add("@RequiredApprovalLevel", SqlDbType.Int).Value = requiredApprovalLevel;
			command.Parameters.Add("@Hidden", SqlDbType.Bit).Value = hidden;
			command.Parameters.Add("@Restricted", SqlDbType.Bit).Value = restricted;
			command.Parameters.Add("@EventStartDate", SqlDbType.DateTime).Value = eventStartDate;
			command.Parameters.Add("@EventEndDate", SqlDbType.DateTime).Value = eventEndDate;
			command.Parameters.Add("@EventLocation", SqlDbType.NVarChar, 255).Value = eventLocation;
			command.Parameters.Add("@EventContactName", SqlDbType.NVarChar, 100).Value = eventContactName;
			command.Parameters.Add("@EventContactPhone", SqlDbType.NVarChar, 10).Value = eventContactPhone;
			command.Parameters.Add("@EventContactPhoneType", SqlDbType.NVarChar, 20).Value = eventContactPhoneType;
			command.Parameters.Add("@EventContactEmail", SqlDbType.NVarChar, 100).Value = eventContactEmail;
			command.Parameters.Add("@ExternalContentUrl", SqlDbType.NVarChar, 255).Value = externalContentURL;
			command.Parameters.Add("@ExternalContentType", SqlDbType.NVarChar, 20).Value = externalContentType;

			// Opening, executing and cache eviction share one try block: eviction runs only after
			// the procedure succeeds, and a SqlException from any of these steps becomes the error
			// flag.
			try
			{
				if (connection.State == ConnectionState.Closed) connection.Open();
				command.ExecuteNonQuery();
				// The item is identified for eviction by its item and site ID alone, and both
				// remove calls receive the same LanraZoItem.
				LanraZoItem item = new LanraZoItem(itemID, siteID);
				LanraZoItem.RemoveFromCache(item);
				LanraZo.Modules.Content.BaseItem.RemoveFromCache(item);
			}
			catch (SqlException)
			{
				// The exception is swallowed, so callers must test DidErrorOccur; when
				// ExecuteNonQuery fails, the caches are left untouched.
				returnValues.DidErrorOccur = true;
			}
			return returnValues;
		}
	}
}
