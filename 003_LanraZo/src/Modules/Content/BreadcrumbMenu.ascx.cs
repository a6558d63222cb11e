/*
 * Renders the breadcrumb and the menu for the current item and, for menu rows marked with parent
 * scope, a nested child menu under each such row. For ordinary items, one stored procedure call
 * returns the breadcrumb and menu result sets together. While the menu binds, its ItemCreated
 * handler moves parent-scope rows into a header list and hides them. A follow-up call then fetches
 * their children, which are grouped into ChildMenu objects for a second repeater. News and event
 * items get only a breadcrumb, with the current item as the single menu entry. Output is cached
 * per item for users who cannot view inactive items.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.Content
{
    /// <summary>
    ///   Summary description for BreadcrumbMenu.
    /// </summary>
    public class BreadcrumbMenu : LanraZoBaseCachedUserControl
    {
        #region Constants

        // scopeType
        private const int PARENT_SCOPE = 2;

        #endregion

        #region Protected Variables

        /// <summary>
        /// BreadCrumbRepeater, MenuRepeater and ChildMenusRepeater are each hidden when they end up
        /// with no items to show.
        /// </summary>
        protected Repeater BreadCrumbRepeater;
        protected Repeater MenuRepeater;
        protected Repeater ChildMenusRepeater;
        protected PlaceHolder ShowItemInBreadCrumbPlaceHolder;

        #endregion

        #region Private Variables

        /// <summary>
        /// Filled by MenuRepeater_ItemCreated while the menu binds, so it holds headers only after
        /// MenuRepeater.DataBind. It is then read by GetChildMenus and GetMenuItemHeader.
        /// </summary>
        private IList _childHeaderItemsList;
        /// <summary>
        /// Starts true and is switched off by the first call to IsFirstBreadCrumbItem.
        /// </summary>
        private bool _isFirstBreadCrumbItem;

        #endregion

        #region Constructors
        /// <summary>
        ///   default constructor
        /// </summary>
        public BreadcrumbMenu()
        {
            _childHeaderItemsList = new ArrayList();
            _isFirstBreadCrumbItem = true;
        }
        #endregion

        #region Event Handling

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The handler is attached during Init so it is in place before the menu is bound in
            // Load.
            MenuRepeater.ItemCreated += new RepeaterItemEventHandler(MenuRepeater_ItemCreated);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // When cached output is used, nothing is queried and the header list stays empty.
            if (!ShouldCache || !IsCached)
            {
                InitializeBreadcrumbMenu();
            }
        }

        /// <summary>
        /// Hides parent-scope menu rows and records them as headers for child menus. Header, footer
        /// and separator items are skipped, as are items rebuilt from view state, which carry no
        /// DataItem.
        /// </summary>
        private void MenuRepeater_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            // Execute the following logic for Items and Alternating Items that are bound (not rebuilt from view state).
            if ((e.Item.ItemType != ListItemType.Item) && (e.Item.ItemType != ListItemType.AlternatingItem) || e.Item.DataItem == null)
            {
                return;
            }

            // A data item that is not a data record is accepted only as a LanraZoItem while the
            // page shows a news or event item, which is the single-item menu bound in
            // InitializeBreadcrumbMenu. Any other data item throws.
            IDataRecord dataRecordSource = e.Item.DataItem as IDataRecord;
            if (dataRecordSource == null)
            {
                LanraZoItem lanraZoItem = e.Item.DataItem as LanraZoItem;
                if (lanraZoItem != null)
                {
                    if (LanraZoPage.LanraZoItem.Type == ItemType.News || LanraZoPage.LanraZoItem.Type == ItemType.Event)
                    {
                        return;
                    }
                }
                throw new ApplicationException("Invalide LanraZoItem.");
            }

            // if the current itemScope is 'Parent Level Scope' 
            // then create a Child MenuHeader-Item, add it to the 
            // list of MenuItems and hide the itemTitle.
            if ((int)dataRecordSource["ScopeTypeID"] == PARENT_SCOPE)
            {
                _childHeaderItemsList.Add(
                    new MenuItem(
                        (int)dataRecordSource["ItemID"],
                        (string)dataRecordSource["Title"],
                        (bool)dataRecordSource["Inactive"],
                        (bool)dataRecordSource["Restricted"]
                    )
                );
                e.Item.Visible = false;
            }
        }

        /// <summary>
        /// Hides a nested repeater whose data source list is empty. The data source must be an
        /// IList, or the cast throws.
        /// </summary>
        protected void ChildMenuRepeater_DataBinding(object sender, EventArgs e)
        {
            Repeater repeater = sender as Repeater;
            if (repeater == null)
            {
                throw new ApplicationException("Invalid childMenuRepeater");
            }

            repeater.Visible = (((IList)repeater.DataSource).Count != 0);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Ordinary items take one call that returns two result sets. News and event items take
        /// dbo.GetBreadCrumb, and the menu is built from the current item alone. In both branches
        /// the child menus are fetched afterwards only if menu binding collected any parent-scope
        /// headers.
        /// </summary>
        public void InitializeBreadcrumbMenu()
        {
            SqlDataReader reader = null;

            try
            {
                SqlCommand getDataCommand = DatabaseConnection.CreateCommand();
                getDataCommand.CommandType = CommandType.StoredProcedure;
                
                // set breadcrumb parameters
                getDataCommand.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;
                getDataCommand.Parameters.Add("@Lineage", SqlDbType.VarChar, this.LanraZoPage.LanraZoItem.Lineage.Length).Value = this.LanraZoPage.LanraZoItem.Lineage;
                getDataCommand.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = this.LanraZoPage.LanraZoUser.CanViewInactiveItems;


                // if the current item is not an event or news type
                if (this.LanraZoPage.LanraZoItem.Type != ItemType.News && this.LanraZoPage.LanraZoItem.Type != ItemType.Event)
                {
                    // The reader returns the breadcrumb rows first, then the menu rows after
                    // NextResult.
                    getDataCommand.CommandText = "dbo.GetBreadcrumbAndMenu";

                    // set breadcrumb and menu parameters
                    getDataCommand.Parameters.Add("@ItemID", SqlDbType.Int).Value = this.LanraZoPage.ItemID;
                    getDataCommand.Parameters.Add("@ParentID", SqlDbType.Int).Value = this.LanraZoPage.LanraZoItem.ParentID;
                    // @HasChildren is an output parameter. ADO.NET fills it only after the reader
                    // is closed, which is why reader.Close comes before its value is read.
                    SqlParameter hasChildrenParameter = getDataCommand.Parameters.Add("@HasChildren", SqlDbType.Bit);
                    hasChildrenParameter.Direction = ParameterDirection.Output;

                    if (DatabaseConnection.State == ConnectionState.Closed)
                    {
                        DatabaseConnection.Open();
                    }

                    reader = getDataCommand.ExecuteReader();
                    
                    // breadcrumb
                    BreadCrumbRepeater.DataSource = reader;
                    BreadCrumbRepeater.DataBind();
                  
                    // Moves the reader to the second result set, so the menu is bound from the
                    // menu rows and not from leftover breadcrumb rows.
                    reader.NextResult();

                    // menu
                    MenuRepeater.DataSource = reader;
                    // Binding the menu raises MenuRepeater_ItemCreated for each row, which fills
                    // _childHeaderItemsList.
                    MenuRepeater.DataBind();
                    reader.Close();
                    
                    ShowItemInBreadCrumbPlaceHolder.Visible = (Boolean)hasChildrenParameter.Value;
                    
                }
                else
                {
                    getDataCommand.CommandText = "dbo.GetBreadCrumb";

                    if (DatabaseConnection.State == ConnectionState.Closed)
                    {
                        DatabaseConnection.Open();
                    }
                    
                    reader = getDataCommand.ExecuteReader();

                    BreadCrumbRepeater.DataSource = reader;
                    BreadCrumbRepeater.DataBind();
                    reader.Close();
                    
                    // A one-element array lets the menu show the current item itself. GetLinkText
                    // labels it "Event" or "News" according to its TypeID.
                    MenuRepeater.DataSource = new LanraZoItem[] {this.LanraZoPage.LanraZoItem};
                    MenuRepeater.DataBind();
                
                    ShowItemInBreadCrumbPlaceHolder.Visible = false;
                }

                BreadCrumbRepeater.Visible = (BreadCrumbRepeater.Items.Count != 0);
                
                MenuRepeater.Visible = (MenuRepeater.Items.Count != 0);
                
                if (_childHeaderItemsList.Count != 0)
                {
                    // The reader is closed before the same command and connection are reused for a
                    // second ExecuteReader.
                    reader.Close();
                    GetChildMenus(getDataCommand);
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Reuses the command with its parameters cleared. It requests the children of every
        /// collected header and binds one ChildMenu per header to ChildMenusRepeater. Rows are
        /// grouped by runs of equal ParentID, so the procedure is expected to return each parent's
        /// children next to each other.
        /// </summary>
        private void GetChildMenus(SqlCommand command)
        {
            SqlDataReader reader = null;
            try
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "dbo.GetChildMenus";

                string childMenusToGet = string.Empty;
                // For example, headers with IDs 12 and 40 give "12,40", sent with a count of 2.
                for (int index = 0; index < _childHeaderItemsList.Count; index++)
                {
                    if( index != 0)
                    {
                        childMenusToGet += ",";
                    }
                    childMenusToGet += ((MenuItem)_childHeaderItemsList[index]).ItemID;
                }

                command.Parameters.Clear();
                command.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;
                command.Parameters.Add("@ChildMenusToGet", SqlDbType.VarChar, 200).Value = childMenusToGet;
                command.Parameters.Add("@ChildMenuCount", SqlDbType.Int).Value = _childHeaderItemsList.Count;
                command.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = this.LanraZoPage.LanraZoUser.CanViewInactiveItems;

                if (DatabaseConnection.State == ConnectionState.Closed)
                {
                    DatabaseConnection.Open();
                }

                reader = command.ExecuteReader();

                IList results = new ArrayList();

                // Int32.MinValue cannot match a real ParentID, so the first row always starts a
                // new group.
                int oldParentID = Int32.MinValue;
                IList menuItemList = null;

                while (reader.Read())
                {
                    int newParentID = (int)reader["ParentID"];
                    if (oldParentID != newParentID)
                    {
                        if (menuItemList != null)
                        {
                            // A group is closed when ParentID changes. GetMenuItemHeader throws if
                            // that ParentID was not one of the requested headers.
                            results.Add(new ChildMenu(this.GetMenuItemHeader(oldParentID), menuItemList));
                        }

                        menuItemList = new ArrayList();
                        menuItemList.Add(new MenuItem(
                            (int)reader["ItemID"], 
                            (string)reader["Title"],
                            (bool)reader["Inactive"],
                            (bool)reader["Restricted"]
                        ));

                        oldParentID = newParentID;
                    }
                    else
                    {
                        menuItemList.Add(
                            new MenuItem(
                                (int)reader["ItemID"], 
                                (string)reader["Title"],
                                (bool)reader["Inactive"],
                                (bool)reader["Restricted"]
                            )
                        );
                    }
                }

                if (menuItemList != null)
                {
                    results.Add(new ChildMenu(this.GetMenuItemHeader(oldParentID), menuItemList));
                }

                // Headers with no returned children still get an empty ChildMenu, added after the
                // ones with children. For example, if only parent 12 has rows, the results are
                // ChildMenu(12, its rows) followed by ChildMenu(40, empty).
                foreach (MenuItem childMenuHeader in _childHeaderItemsList)
                {
                    bool foundMatch = false;
                    foreach (ChildMenu childMenu in results)
                    {
                        if (childMenu.Header.ItemID == childMenuHeader.ItemID)
                        {
                            foundMatch = true;
                             break;
                        }
                    }

                    if (foundMatch == false)
                    {
                        results.Add(new ChildMenu(childMenuHeader, new ArrayList()));
                    }
                }

                ChildMenusRepeater.DataSource = results;
                ChildMenusRepeater.DataBind();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Returns the child items of one ChildMenu so a nested repeater can bind them. Any other
        /// object throws.
        /// </summary>
        protected IList GetChildMenuItems(object data)
        {
            ChildMenu childMenu = data as ChildMenu;
            if (childMenu == null)
            {
                throw new ApplicationException("Invalid childMenu.");
            }
            return childMenu.Items;
        }

        /// <summary>
        /// Linear search of the collected headers; an unknown ID throws instead of returning null.
        /// </summary>
        private MenuItem GetMenuItemHeader(int itemID)
        {
            foreach (MenuItem header in _childHeaderItemsList)
            {
                if (header.ItemID == itemID)
                {
                    return header;
                }
            }
            throw new ApplicationException("ItemID " + itemID + " not found.");
        }

        /// <summary>
        /// Builds the link text as the title followed by the inactive and restricted icons. It
        /// accepts the three data item shapes bound in this control: data records, LanraZoItem and
        /// MenuItem.
        /// </summary>
        protected string GetLinkText(object data)
        {
            IDataRecord dataRecord = data as IDataRecord;
            if (dataRecord != null)
            {
                return dataRecord["Title"] + this.LanraZoPage.GetSmallInactiveImg(Convert.ToBoolean(dataRecord["InActive"])) + this.LanraZoPage.GetSmallRestrictedImg((Boolean)dataRecord["Restricted"]);
            }

            LanraZoItem lanraZoItem = data as LanraZoItem;

            if (lanraZoItem != null)
            {
                return (lanraZoItem.TypeID == -1 ? "Event" : (lanraZoItem.TypeID == 0 ? "News" : lanraZoItem.Title)) + this.LanraZoPage.GetSmallInactiveImg(lanraZoItem.Inactive) + this.LanraZoPage.GetSmallRestrictedImg(lanraZoItem.Restricted);
            }

            MenuItem menuItem = data as MenuItem;
            if (menuItem != null)
            {
                return menuItem.Title + this.LanraZoPage.GetSmallInactiveImg(menuItem.Inactive) + this.LanraZoPage.GetSmallRestrictedImg(menuItem.Restricted);
            }

            throw new ApplicationException("The data parameter of the method GetLinkText is not a IDataRecord, LanraZoItem, or MenuItem");
        }

        /// <summary>
        /// Returns true on the first call only and false on every later call for the life of this
        /// control instance.
        /// </summary>
        public bool IsFirstBreadCrumbItem()
        {
            if (_isFirstBreadCrumbItem)
            {
                _isFirstBreadCrumbItem = false;
                return true;
            }
            return false;
        }

        #endregion

        #region ICached

        /// <summary>
        /// Output is cached only for users who cannot view inactive items.
        /// </summary>
        public override bool ShouldCache
        {
            get
            {
                //determine when to cache the results
                return !this.LanraZoUser.CanViewInactiveItems;
            }
        }

        public override string CacheKey
        {
            get
            {
                return "Site" + this.LanraZoItem.SiteID + "Item" + this.LanraZoItem.ItemID + "BreadcrumbMenu";
            }
        }

        /// <summary>
        /// Removes the entry for the item itself and for its parent, since the parent's menu lists
        /// the item as a child.
        /// </summary>
        public static void RemoveFromCache(LanraZoItem contentItem, LanraZoPage page)
        {
            //deleted item
            page.Cache.Remove("Site" + page.SiteID + "Item" + contentItem.ItemID + "BreadcrumbMenu");
            //deleted item had children, the breadcrumb menu changed
            page.Cache.Remove("Site" + page.SiteID + "Item" + contentItem.ParentID + "BreadcrumbMenu");
        }

        #endregion

        #region Helper Classes

        /// <summary>
        /// Pairs a parent-scope header with the list of its child MenuItems. The list may be empty.
        /// </summary>
        protected class ChildMenu
        {
            private MenuItem _header;
            private IList _items;

            public ChildMenu(MenuItem header, IList items)
            {
                _header = header;
                _items = items;
            }

            public MenuItem Header
            {
                get { return _header; }
            }

            public IList Items
            {
                get { return _items; }
            }
        }

        /// <summary>
        /// Read-only holder for one menu link, built either from a parent-scope menu row or from a
        /// child menu row.
        /// </summary>
        protected class MenuItem
        {
            private int _itemID;
            private string _title;
            private bool _inactive;
            private bool _restricted;

            public MenuItem(int itemID, string title, bool inactive, bool restricted)
            {
                _itemID = itemID;
                _title = title;
                _inactive = inactive;
                _restricted = restricted;
            }

            public int ItemID
            {
                get { return _itemID; }
            }

            public string Title
            {
                get { return _title; }
            }

            public bool Inactive
            {
                get { return _inactive; }
            }

            public bool Restricted
            {
                get { return _restricted; }
            }
        }

        #endregion
    }
}
