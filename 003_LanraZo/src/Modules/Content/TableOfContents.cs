/*
 * Builds a nested, sorted list of links from the items returned for the current item, renders it
 * as HTML list items into a literal, and caches that output per site and item. OnLoad runs the
 * steps in order: GetItemsForTableOfContents rebuilds a tree in _tableOfContentItems from flat
 * rows carrying a depth, SortTableOfContents orders every level by Order then Title, and
 * GetTableOfContentsHTML walks the tree into text. All three steps are skipped when a cached copy
 * is used. RemoveFromCache drops the cached output for an item and for every item in its lineage.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.Content
{
	public class TableOfContents : LanraZoBaseCachedUserControl
	{				
		protected System.Web.UI.WebControls.Literal TableOfContentsLiteral;
		/// <summary>
		/// Top-level nodes of the tree; deeper nodes hang off each node's ChildItems.
		/// </summary>
		private System.Collections.ArrayList _tableOfContentItems;
		/// <summary>
		/// Shared buffer for the recursive renderer; GetTableOfContentsHTML replaces it on each
		/// call.
		/// </summary>
		private StringBuilder _stringBuilder;
		
		public TableOfContents()
		{
			_tableOfContentItems = new ArrayList();
		}		

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			
			// The tree is built when this user's output is not cached or no cached copy exists
			// yet, and an empty result hides the control. When the cached copy is used and the
			// base reports it empty, the control is hidden without caching.
			if(!ShouldCache || !IsCached)
			{
				GetItemsForTableOfContents();
				
				if(_tableOfContentItems.Count == 0)
					HideControl();
				else
				{
					SortTableOfContents(_tableOfContentItems);
					TableOfContentsLiteral.Text = GetTableOfContentsHTML();
				}
			}
			else if(IsCacheEmpty)
				HideControlWithoutCaching();
		}

		/// <summary>
		/// Rows must arrive in depth-first order with a Depth column. Each row's depth is compared
		/// with the previous row's to attach it as a child, a sibling, or a sibling of an ancestor.
		/// </summary>
		private void GetItemsForTableOfContents()
		{
			SqlDataReader reader = null;
			
			try
			{
				SqlCommand command = DatabaseConnection.CreateCommand();
				
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.GetTableOfContents";
				command.Parameters.Clear();
				
				command.Parameters.Add("@ItemID", SqlDbType.Int).Value = LanraZoItem.ItemID;
				command.Parameters.Add("@Lineage", SqlDbType.VarChar, 255).Value = LanraZoItem.Lineage;
				// ShouldCache turns caching off for users with this flag, so their results are
				// never stored under the shared key.
				command.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = LanraZoUser.CanViewInactiveItems;
				
				if(DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();
				
				// CloseConnection makes the reader's Close in the finally block also close the
				// connection.
				reader = command.ExecuteReader(CommandBehavior.CloseConnection);

				// int.MinValue sends the first row to the root branch, since any real depth
				// exceeds lastDepth + 1, and the addition does not overflow.
				int lastDepth = int.MinValue;
				TableOfContentsItem lastTableOfContentsItem = null;
				
				while(reader.Read())
				{					
					// The casts need ItemID, Title, Summary and Order to be non-null, because a
					// DBNull would throw InvalidCastException.
					TableOfContentsItem tableOfContentsItem = new TableOfContentsItem((int)reader["ItemID"], (string)reader["Title"], (string)reader["Summary"], (int)reader["Order"], null);
					int currentDepth = (int) reader["Depth"];
					
					//Child
					if(currentDepth == lastDepth + 1)
					{
						lastTableOfContentsItem.AddChild(tableOfContentsItem);
					}
					//Sibling
					else if(currentDepth == lastDepth)
					{
						if(lastTableOfContentsItem.ParentItem == null)
							_tableOfContentItems.Add(tableOfContentsItem);
						else
							lastTableOfContentsItem.ParentItem.AddChild(tableOfContentsItem);
					}
					//Parent
					else if(currentDepth < lastDepth)
					{
						// Walks up lastDepth - currentDepth levels. After a depth-3 row, a depth-1
						// row climbs twice to the depth-1 ancestor, and the new row becomes that
						// ancestor's sibling, either under its parent or at the top level.
						for(int i = 0; i <= ((lastDepth - currentDepth) - 1); i++)
							if(lastTableOfContentsItem != null)
								lastTableOfContentsItem = lastTableOfContentsItem.ParentItem;

						if(lastTableOfContentsItem == null || lastTableOfContentsItem.ParentItem == null)
							_tableOfContentItems.Add(tableOfContentsItem);
						else
							lastTableOfContentsItem.ParentItem.AddChild(tableOfContentsItem);
					}
					//Root
					else
					{
						// A row more than one level deeper than the previous row also lands here,
						// so it starts a new top-level node.
						_tableOfContentItems.Add(tableOfContentsItem);
					}
					
					lastTableOfContentsItem = tableOfContentsItem;
					lastDepth = currentDepth;
				}
			}
			finally
			{
				if(reader != null)
					reader.Close();
			}
		}

		private string GetTableOfContentsHTML()
		{
			_stringBuilder = new StringBuilder();
			GetTableOfContentsHTMLRecursively(_tableOfContentItems);
			return _stringBuilder.ToString();
		}

		private void GetTableOfContentsHTMLRecursively(ArrayList tableOfContents)
		{
			foreach(TableOfContentsItem tableOfContentsItem in tableOfContents)
			{
				// Title and summary are HTML-encoded, and the en dash and summary are added only
				// when the summary is non-empty. The outermost items are written without an
				// enclosing ul.
				_stringBuilder.Append("<li><a href=\"?item=" + tableOfContentsItem.ItemID+ "\">" + HttpUtility.HtmlEncode(tableOfContentsItem.Title) + "</a>" + (tableOfContentsItem.Summary.Length == 0  ? string.Empty : " &ndash; " + HttpUtility.HtmlEncode(tableOfContentsItem.Summary)));
				
				if(tableOfContentsItem.ChildItems.Count > 0)
				{
					_stringBuilder.Append("<ul>");
					GetTableOfContentsHTMLRecursively(tableOfContentsItem.ChildItems);
					_stringBuilder.Append("</ul>");
				}

				_stringBuilder.Append("</li>");
			}
		}

		/// <summary>
		/// ArrayList.Sort uses TableOfContentsItem.CompareTo, and each child list is then sorted
		/// recursively so every level is ordered.
		/// </summary>
		private void SortTableOfContents(ArrayList tableOfContents)
		{
			tableOfContents.Sort();

			foreach(TableOfContentsItem tableOfContentsItem in tableOfContents)
				SortTableOfContents(tableOfContentsItem.ChildItems);
		}

		/// <summary>
		/// Tree node. AddChild sets ParentItem, which lets the builder climb back up by depth.
		/// </summary>
		private class TableOfContentsItem : IComparer, IComparable
		{
			private int _itemID;
			private string _title;
			private string _summary;
			private int _order;
			private TableOfContents.TableOfContentsItem _parentItem;
			private ArrayList _childItems;
			
			public TableOfContentsItem(int itemID, string title, string summary, int order, TableOfContents.TableOfContentsItem parentItem)
			{
				_itemID = itemID;
				_title = title;
				_summary = summary;
				_order = order;
				_childItems = new ArrayList();
				_parentItem = parentItem;
			}

			public void AddChild(TableOfContents.TableOfContentsItem tableOfContentsItem)
			{
				tableOfContentsItem.ParentItem = this;
				_childItems.Add(tableOfContentsItem);
			}

			public int ItemID
			{
				get
				{
					return _itemID;
				}
			}

			public string Title
			{
				get
				{
					return _title;
				}
			}

			public string Summary
			{
				get
				{
					return _summary;
				}
			}

			public int Order
			{
				get
				{
					return _order;
				}
			}

			public ArrayList ChildItems
			{
				get
				{
					return _childItems;
				}
			}

			public TableOfContents.TableOfContentsItem ParentItem
			{
				get
				{
					return _parentItem;
				}

				set
				{
					_parentItem = value;
				}
			}

			public int Compare(object x, object y)
			{
				TableOfContents.TableOfContentsItem xItem = (TableOfContents.TableOfContentsItem) x;
				TableOfContents.TableOfContentsItem yItem = (TableOfContents.TableOfContentsItem) y;

				if(xItem.Order < yItem.Order)
					return -1;
				else if(xItem.Order > yItem.Order)
					return 1;

				// Equal Order values fall back to a culture-sensitive title comparison, so two
				// items with Order 2 titled Beta and Alpha sort as Alpha, Beta.
				return xItem.Title.CompareTo(yItem.Title);
			}
			
			public int CompareTo(object obj)
			{
				return Compare(this, obj);
			}
		}

		#region CacheItem Methods
		public override bool ShouldCache
		{
			get
			{
				return !LanraZoUser.CanViewInactiveItems;
			}
		}
				
		public override string CacheKey
		{
			get
			{
				// RemoveFromCache rebuilds this key format by hand, so the two must change
				// together.
				return "Site" + LanraZoItem.SiteID + "Item" + LanraZoItem.ItemID + "TableOfContents";
			}
		}
		
		/// <summary>
		/// Removes the cached output for the item and for every id in its lineage, since each of
		/// those tables of contents may list the item.
		/// </summary>
		public static void RemoveFromCache(LanraZoItem contentItem, LanraZoPage page)
		{
			page.Cache.Remove("Site" + page.SiteID + "Item" + contentItem.ItemID + "TableOfContents");
			foreach(int itemID in contentItem.GetLineageAsArray())
				page.Cache.Remove("Site" + page.SiteID + "Item" + itemID + "TableOfContents");
		}
		#endregion
	}
}
