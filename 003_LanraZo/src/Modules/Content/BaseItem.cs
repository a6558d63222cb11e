using System;
using System.Data.SqlClient;
using System.Web;

namespace LanraZo.Modules.Content
{
	/// <summary>
	/// This is a simple module that loads the content of the current item.
	/// </summary>
	public class BaseItem : LanraZoBaseCachedUserControl
	{
		private string _content;
		
		/// <summary>
		/// Constructs a new base item.
		/// </summary>
		public BaseItem()
		{
			_content = string.Empty;
		}
		
		/// <summary>
		/// Gets or sets the content of the base item.
		/// </summary>
		public string Content
		{
			get { return this._content; }
			set { this._content = value; }
		}

		/// <summary>
		/// Loads the content.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if ((!ShouldCache) || (!IsCached))
			{
				LoadContent();
			}
		}

		/// <summary>
		/// Appends the item title to the page title.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// put item title in page title
			this.LanraZoPage.PageTitle += this.LanraZoPage.LanraZoItem.Title;
		}

		/// <summary>
		/// Loads the content for the current module.
		/// </summary>
		protected virtual void LoadContent()
		{
			this.Content = GetContent(this.LanraZoPage.LanraZoItem.ItemID, this.LanraZoPage.DatabaseConnection);
		}

		#region GetContent

		/// <summary>
		/// Gets the content for the specified item id.
		/// </summary>
		/// <param name="itemID">An item id.</param>
		/// <param name="connection">An open or closed database connection.</param>
		/// <returns>The content of the item.</returns>
		public static string GetContent(int itemID, SqlConnection connection)
		{
			SqlCommand command = connection.CreateCommand();
			command.CommandType = System.Data.CommandType.StoredProcedure;
			command.CommandText = "dbo.GetItemContent";
			command.Parameters.Add("@ItemID", System.Data.SqlDbType.Int).Value = itemID;
			if (connection.State == System.Data.ConnectionState.Closed)
			{
				connection.Open();
			}
			return (string)command.ExecuteScalar();
		}

		#endregion

		#region Caching Methods and Properties

		/// <summary>
		/// Indicates whether or not to cache the data returned by this module.
		/// </summary>
		public override bool ShouldCache
		{
			get
			{
				return !(this.LanraZoUser.CanViewInactiveItems);
			}
		}

		/// <summary>
		/// Gets the cache key.
		/// </summary>
		public override string CacheKey
		{
			get
			{
				return "Item" + this.LanraZoPage.LanraZoItem.ItemID + "Content";
			}
		}

		/// <summary>
		/// Removes the cached content associated with the passed module item.
		/// </summary>
		/// <param name="item">A module item.</param>
		public static void RemoveFromCache(LanraZoItem item)
		{
			HttpContext.Current.Cache.Remove("Item" + item.ItemID + "Content");
		}

		#endregion
	}
}
