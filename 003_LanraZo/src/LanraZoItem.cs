/*
 * Loads one item row for a site through the dbo.GetItem stored procedure and keeps the result in
 * the application-wide HttpRuntime cache. Later requests for the same item and site get that same
 * instance until it expires or RemoveFromCache drops it. GetLanraZoItem borrows the page's
 * connection, opening it if closed and leaving it open for the caller. GetCacheKey is the one
 * place the key is built, so lookup, insert and removal stay in step. GetLineageAsArray turns the
 * stored lineage text into item IDs.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Caching;

namespace LanraZo
{
	/// <summary>
	/// A LanraZoItem is an item (page, news, event...) in its place in one site.  Items are
	/// cached; an item that was changed is taken out of the cache with RemoveFromCache.
	/// </summary>
	public class LanraZoItem
	{
		/// <summary>
		/// Set only when GetItem returned a row; stays false for an item built from its IDs alone.
		/// </summary>
		private bool _exists;
		private int _itemID;
		private int _siteID;
		private int _parentID;
		private int _sectionID;
		private int _typeID;
		private string _title;
		private string _summary;
		private string _lineage;
		private bool _inactive;
		private bool _restricted;
		private int _scopeTypeID;
		private DateTime _postDate;
		private DateTime _expireDate;
		private int _approvalLevel;
		private int _requiredApprovalLevel;
		private bool _hasDraft;

		#region Properties
		public bool Exists { get { return _exists; } }
		public int ItemID { get { return _itemID; } }
		public int SiteID { get { return _siteID; } }
		public int ParentID { get { return _parentID; } }
		public int SectionID { get { return _sectionID; } }
		public int TypeID { get { return _typeID; } }
		public ItemType Type { get { return (ItemType)_typeID; } }
		public string Title { get { return _title; } }
		public string Summary { get { return _summary; } }
		/// <summary>The ancestors of the item, as ",1,5," (just "," for the site's root item).</summary>
		public string Lineage { get { return _lineage; } }
		public bool Inactive { get { return _inactive; } }
		public bool Restricted { get { return _restricted; } }
		public int ScopeTypeID { get { return _scopeTypeID; } }
		public ScopeType ScopeType { get { return (ScopeType)_scopeTypeID; } }
		public DateTime PostDate { get { return _postDate; } }
		public DateTime ExpireDate { get { return _expireDate; } }
		public int ApprovalLevel { get { return _approvalLevel; } }
		public int RequiredApprovalLevel { get { return _requiredApprovalLevel; } }
		public bool HasDraft { get { return _hasDraft; } }
		#endregion

		/// <summary>
		/// String fields start empty, so an item that was not found still exposes empty text rather
		/// than null.
		/// </summary>
		internal LanraZoItem(int itemID, int siteID)
		{
			_itemID = itemID;
			_siteID = siteID;
			_title = string.Empty;
			_summary = string.Empty;
			_lineage = string.Empty;
		}

		#region Methods
		/// <summary>
		/// Gets the item from the cache, or from the database.  An item that is not found has
		/// Exists == false.
		/// </summary>
		public static LanraZoItem GetLanraZoItem(int itemID, int siteID, LanraZoPage page)
		{
			// A cache hit skips the database entirely, so changes made in the database show only
			// after expiry or RemoveFromCache.
			LanraZoItem item = HttpRuntime.Cache[GetCacheKey(itemID, siteID)] as LanraZoItem;
			if (item != null) return item;

			item = new LanraZoItem(itemID, siteID);
			SqlCommand command = page.DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.GetItem";
			command.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;
			command.Parameters.Add("@SiteID", SqlDbType.Int).Value = siteID;

			// Only a closed connection is opened; it is not closed here because it belongs to the
			// page.
			if (page.DatabaseConnection.State == ConnectionState.Closed) page.DatabaseConnection.Open();
			SqlDataReader reader = command.ExecuteReader();
			try
			{
				// A missing item returns before the insert below, so it is never cached and every
				// request for it queries again.
				if (!reader.Read()) return item;
				item._exists = true;
				item._parentID = Convert.ToInt32(reader["ParentID"]);
				item._sectionID = Convert.ToInt32(reader["SectionID"]);
				item._typeID = Convert.ToInt32(reader["ItemTypeID"]);
				item._title = Convert.ToString(reader["Title"]);
				item._summary = Convert.ToString(reader["Summary"]);
				item._lineage = Convert.ToString(reader["Lineage"]);
				item._inactive = Convert.ToBoolean(reader["Inactive"]);
				item._restricted = Convert.ToBoolean(reader["Restricted"]);
				item._scopeTypeID = Convert.ToInt32(reader["ScopeTypeID"]);
				item._postDate = Convert.ToDateTime(reader["PostDate"]);
				item._expireDate = Convert.ToDateTime(reader["ExpireDate"]);
				item._approvalLevel = Convert.ToInt32(reader["ApprovalLevel"]);
				item._requiredApprovalLevel = Convert.ToInt32(reader["RequiredApprovalLevel"]);
				item._hasDraft = Convert.ToBoolean(reader["HasDraft"]);
			}
			finally
			{
				reader.Close();
			}

			// Absolute expiry comes from the CacheTimeSpan setting parsed as a TimeSpan. For
			// example, "00:10:00" expires the entry ten minutes after insertion, however often it
			// is read.
			HttpRuntime.Cache.Insert(GetCacheKey(itemID, siteID), item, null, DateTime.Now.Add(TimeSpan.Parse(ConfigurationSettings.AppSettings["CacheTimeSpan"])), Cache.NoSlidingExpiration);
			return item;
		}

		public static void RemoveFromCache(LanraZoItem item)
		{
			// Only the item and site IDs are used, so any instance with the same pair removes the
			// cached one.
			HttpRuntime.Cache.Remove(GetCacheKey(item.ItemID, item.SiteID));
		}

		private static string GetCacheKey(int itemID, int siteID)
		{
			// Site 3, item 12 gives "Site3Item12LanraZoItem".
			return "Site" + siteID + "Item" + itemID + "LanraZoItem";
		}

		public int[] GetLineageAsArray()
		{
			ArrayList itemIDs = new ArrayList();
			// ",1,5," splits into "", "1", "5", "". Only the pieces that Utility.IsInt accepts are
			// kept, in lineage order.
			foreach (string itemID in _lineage.Split(','))
				if (Utility.IsInt(itemID)) itemIDs.Add(Convert.ToInt32(itemID));
			return (int[])itemIDs.ToArray(typeof(int));
		}
		#endregion
	}
}
