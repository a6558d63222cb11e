/*
 * Builds a page menu by binding the dbo.GetMenu results to MenuRepeater. Rows whose scope type is
 * PARENT_SCOPE are not shown as normal entries. MenuRepeater_ItemCreated hides them and collects
 * them as header MenuItems in _childHeaderItemsList while MenuRepeater.DataBind runs. When any
 * headers were collected, GetChildMenus reuses the same command to fetch the children of all of
 * them in one call, groups the rows into ChildMenu objects and binds those to ChildMenusRepeater,
 * one column per header. That order is required, because the header list is only filled by the
 * first binding. Output is cached per site and item except for users who can view inactive items.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.Content {
    public class Menu : LanraZoBaseCachedUserControl {

        #region Fields

        /// <summary>
        /// Rows carrying this ScopeTypeID (2) become column headers for ChildMenusRepeater instead
        /// of ordinary menu entries.
        /// </summary>
        private const int PARENT_SCOPE = 2;
        /// <summary>
        /// Filled in arrival order by MenuRepeater_ItemCreated. It drives the child-menu query, the
        /// GetMenuItemHeader lookups and the padding of empty columns.
        /// </summary>
        private IList _childHeaderItemsList;

        protected Repeater MenuRepeater;
        protected Repeater ChildMenusRepeater;

        #endregion

        public Menu() {
            _childHeaderItemsList = new ArrayList();
        }

        #region Events

        /// <summary>
        /// The handler is attached here so that it is in place before OnLoad binds the repeater and
        /// rows start arriving.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);

            // Initialize MenuRepeater_ItemCreated
            MenuRepeater.ItemCreated += new RepeaterItemEventHandler(MenuRepeater_ItemCreated);
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            // The menu is rebuilt when this user is not cached for or no cached copy exists.
            // Otherwise the cached output is served and only an empty cache entry needs handling.
            if(!ShouldCache || !IsCached) {
                InitializeMenu();

                // Hide if nothing at this level.
                if((MenuRepeater.Items.Count == 0) && (ChildMenusRepeater.Items.Count == 0)) {
                    // Hide control before caching hides itself
                    HideControl();
                }
            }
            else {
                // An empty cached entry means an earlier build found nothing to show, so the
                // control is hidden without writing to the cache again.
                if(IsCacheEmpty) {
                    HideControlWithoutCaching();
                }
            }
        }

        /// <summary>
        /// Runs once per bound row. Header, footer and separator items are ignored.
        /// </summary>
        private void MenuRepeater_ItemCreated(object sender, RepeaterItemEventArgs e) {
            if(e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem) {
                return;
            }
            
            IDataRecord record = e.Item.DataItem as IDataRecord;
            // Anything that is not a data record is accepted only if it is a LanraZoItem and the
            // current page item is News or Event. Every other case throws, including a null
            // DataItem.
            if(null == record) {
                // Creating event menu
                LanraZoItem item = e.Item.DataItem as LanraZoItem;
                if(null != item) {
                    if(this.LanraZoPage.LanraZoItem.Type == ItemType.News 
                    || this.LanraZoPage.LanraZoItem.Type == ItemType.Event) {
                        // ok
                        return;
                    }
                }
                throw new ApplicationException("Invalide LanraZoItem.");
            }
            
            // For example, a row with ScopeTypeID 2, ItemID 40 and Title "Services" becomes
            // MenuItem(40, "Services", ...) in the header list, and its own repeater row is
            // hidden.
            if((int)record["ScopeTypeID"] == PARENT_SCOPE) {
                _childHeaderItemsList.Add(
                    new MenuItem(
                        (int)record["ItemID"], 
                        (string)record["Title"],
                        (bool)record["Inactive"], 
                        (bool)record["Restricted"]));
                
                // The hidden row still counts in MenuRepeater.Items. A menu made only of header
                // rows therefore leaves MenuRepeater visible.
                e.Item.Visible = false;
            }
        }

        #endregion

        /// <summary>
        /// Hides a nested child repeater that has nothing to show. Its DataSource must already be
        /// an IList, such as ChildMenu.Items, when DataBinding fires.
        /// </summary>
        protected void ChildMenuRepeater_DataBinding(object sender, EventArgs e) {
            Repeater childMenuRepeater = sender as Repeater;
            if(null == childMenuRepeater) {
                throw new ApplicationException("Invalid childMenuRepeater");
            }
            
            // If DataSource is not an IList, the cast yields null and reading Count throws.
            childMenuRepeater.Visible = (childMenuRepeater.DataSource as IList).Count == 0 ? false : true;
        }

        /// <summary>
        /// Defaults to the current page item and its parent.
        /// </summary>
        public void InitializeMenu() {
            int itemID = this.LanraZoPage.ItemID;
            int parentID = this.LanraZoPage.LanraZoItem.ParentID;
            
            // A configured ItemID overrides the page item and forces parentID to 0. For example,
            // ItemID "12" in the control config loads the menu of item 12 on every page that hosts
            // the control.
            if (Utility.IsInt(this.LanraZoControlConfig["ItemID"])) {
                itemID = Utility.GetInt(this.LanraZoControlConfig["ItemID"]);
                parentID = 0;
            }

            SqlDataReader dataReader = null;
            try {
                SqlCommand command = DatabaseConnection.CreateCommand();

                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;
                // Inactive items are returned only to users allowed to see them. This matches
                // ShouldCache, which never caches for those users.
                command.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = this.LanraZoPage.LanraZoUser.CanViewInactiveItems;

                ItemType type = this.LanraZoPage.LanraZoItem.Type;

                command.CommandText = "dbo.GetMenu";
                command.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;
                command.Parameters.Add("@ParentID", SqlDbType.Int).Value = parentID;

                // Declared as an output parameter so that the procedure can assign it.
                SqlParameter hasChildren = command.Parameters.Add("@HasChildren", SqlDbType.Bit);
                hasChildren.Direction = ParameterDirection.Output;

                // The shared connection is opened only when closed. Whether it is closed
                // afterwards is left to its owner.
                if(DatabaseConnection.State == ConnectionState.Closed) {
                    DatabaseConnection.Open();
                }

                // DataBind raises MenuRepeater_ItemCreated for each row, which fills
                // _childHeaderItemsList as a side effect.
                dataReader = command.ExecuteReader();
                MenuRepeater.DataSource = dataReader;
                MenuRepeater.DataBind();
                // The reader must be closed before GetChildMenus runs a second command on the same
                // connection, which allows only one open reader at a time.
                dataReader.Close();

                // Items includes hidden header rows, so the repeater is hidden only when GetMenu
                // returned no rows at all.
                MenuRepeater.Visible = (MenuRepeater.Items.Count == 0) ? false : true;

                if(_childHeaderItemsList.Count != 0) {
                    dataReader.Close();
                    // The same command object is passed on. GetChildMenus replaces its text and
                    // clears its parameters.
                    GetChildMenus(command);
                }
            }
            finally {
                // This covers an exception thrown during binding. Closing an already closed
                // SqlDataReader has no effect.
                if(null != dataReader) {
                    dataReader.Close();
                }
            }
           
        }

        /// <summary>
        /// Fetches the children of every collected header in one call and groups consecutive rows
        /// by ParentID into ChildMenu objects. It then adds an empty ChildMenu for each header with
        /// no rows, and binds the result to ChildMenusRepeater.
        /// </summary>
        private void GetChildMenus(SqlCommand command) {
            SqlDataReader dataReader = null;
            try {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "dbo.GetChildMenus";
                
                string childMenusToGet = string.Empty;
                // Builds a comma-separated ID list. For example, headers 40, 41 and 57 give
                // "40,41,57" with @ChildMenuCount 3.
                for(int i = 0; i < _childHeaderItemsList.Count; i++) {
                    if(i != 0) {
                        childMenusToGet += ",";
                    }
                    childMenusToGet += ((MenuItem)_childHeaderItemsList[i]).ItemID.ToString();
                }

                command.Parameters.Clear();
                command.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;
                // The ID list is sent as a varchar of size 200.
                command.Parameters.Add("@ChildMenusToGet", SqlDbType.VarChar, 200).Value = childMenusToGet;
                command.Parameters.Add("@ChildMenuCount", SqlDbType.Int).Value = _childHeaderItemsList.Count;
                command.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = this.LanraZoPage.LanraZoUser.CanViewInactiveItems;

                if(DatabaseConnection.State == ConnectionState.Closed) {
                    DatabaseConnection.Open();
                }

                dataReader = command.ExecuteReader();

                IList childMenus = new ArrayList();
                // int.MinValue acts as a "no group yet" marker, so the first row always opens a
                // new group.
                int currentHeaderItemID = int.MinValue;
                IList currentMenuItems = null;
                int itemID;

                // Grouping only compares each row with the one before it, so rows must come
                // grouped by ParentID. Rows with ParentIDs 40, 40, 41 give two groups, while 40,
                // 41, 40 gives three, with header 40 appearing twice.
                while (dataReader.Read()) {
                    itemID = (int) dataReader["ParentID"];

                    // A change of ParentID closes the previous group, if any, and starts a new one
                    // holding this row.
                    if (currentHeaderItemID != itemID) {

                        if(null != currentMenuItems) {
                            // GetMenuItemHeader throws if a ParentID is not one of the collected
                            // headers.
                            childMenus.Add(new ChildMenu(GetMenuItemHeader(currentHeaderItemID), currentMenuItems));
                        }

                        currentMenuItems = new ArrayList();
                        currentMenuItems.Add(
                            new MenuItem(
                                (int) dataReader["ItemID"], 
                                (string) dataReader["Title"],
                                (bool) dataReader["Inactive"], 
                                (bool) dataReader["Restricted"])
                        );

                        currentHeaderItemID = itemID;
                    }
                    else {
                        currentMenuItems.Add(
                            new MenuItem(
                                (int) dataReader["ItemID"], 
                                (string) dataReader["Title"],
                                (bool) dataReader["Inactive"], 
                                (bool) dataReader["Restricted"])
                        );
                    }
                }
                
                // The final group is flushed here. currentMenuItems stays null only when the
                // reader returned no rows.
                if(null != currentMenuItems) {
                    childMenus.Add(new ChildMenu(GetMenuItemHeader(currentHeaderItemID), currentMenuItems));
                }

                // Add header items with no items, so there are as many columns as there
                // are scope header items.
                foreach(MenuItem scopeItem in _childHeaderItemsList) {
                    // This is a linear search of the groups for each header. Headers found nowhere
                    // are appended after all filled groups, in header-list order.
                    bool found = false;
                    foreach(ChildMenu childMenu in childMenus) {
                        if(childMenu.Header.ItemID == scopeItem.ItemID) {
                            found = true;
                            break;
                        }
                    }

                    if(!found) {
                        // Create empty childmenu.
                        childMenus.Add(new ChildMenu(scopeItem, new ArrayList()));
                    }
                }
                

                // Each ChildMenu becomes one column, so the column count equals the header count
                // unless a ParentID repeats.
                ChildMenusRepeater.DataSource = childMenus;
                ChildMenusRepeater.DataBind();
            }
            finally {
                if(null != dataReader) {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Unwraps a ChildMenu so a nested repeater can bind to its items. Any other object throws.
        /// </summary>
        protected IList GetChildMenuItems(object data) {
            ChildMenu childMenu = data as ChildMenu;
            
            if(null == childMenu) {
                throw new ApplicationException("Invalid childMenu.");
            }

            return childMenu.Items;
        }

        /// <summary>
        /// Does a linear lookup in the header list by ItemID. It throws ApplicationException naming
        /// the ID when none matches.
        /// </summary>
        private MenuItem GetMenuItemHeader(int itemID) {
            foreach(MenuItem item in _childHeaderItemsList) {
                if(item.ItemID == itemID) {
                    return item;
                }
            }
            throw new ApplicationException("ItemID " + itemID + " not found.");
        }

        /// <summary>
        /// Returns the title followed by the inactive and restricted markers for one of three row
        /// shapes. A data record reads "InActive" through Convert.ToBoolean but casts "Restricted"
        /// directly.
        /// </summary>
        protected string GetLinkText(object data) {
            IDataRecord record = data as IDataRecord;
            if(null != record) {
                return 
                    record["Title"] + 
                    this.LanraZoPage.GetSmallInactiveImg(Convert.ToBoolean(record["InActive"])) + 
                    this.LanraZoPage.GetSmallRestrictedImg((bool)record["Restricted"]);
            }
            else {
                LanraZoItem item = data as LanraZoItem;
                if(null != item) {
                    // A LanraZoItem shows a fixed label instead of its title when its TypeID is -1
                    // or 0.
                    return 
                        // If event (-1) show "Event" if news(0) show news.
                        (item.TypeID == -1 ? "Event" : item.TypeID == 0 ? "News" : item.Title) +
                        this.LanraZoPage.GetSmallInactiveImg(item.Inactive) + 
                        this.LanraZoPage.GetSmallRestrictedImg(item.Restricted);
                }
                else {
                    MenuItem menuItem = data as MenuItem;
                    if(null != menuItem) {
                        return menuItem.Title + 
                               this.LanraZoPage.GetSmallInactiveImg(menuItem.Inactive) +
                               this.LanraZoPage.GetSmallRestrictedImg(menuItem.Restricted);
                    }
                    else {
                        // Any other data type, including null, throws.
                        throw new ApplicationException("The data parameter of the method GetLinkText is not a IDataRecord, LanraZoItem, or MenuItem");
                    }
                }
            }
        }

        /// <summary>
        /// Pairs one header MenuItem with the list of its child MenuItems.
        /// </summary>
        protected class ChildMenu {
            private MenuItem _header;
            private IList _items;

            public ChildMenu(MenuItem header, IList items) {
                _header = header;
                _items = items;
            }

            public MenuItem Header {
                get {
                    return _header;
                }
            }

            public IList Items {
                get {
                    return _items;
                }
            }
        }

        /// <summary>
        /// Copies the row values out of the reader so they stay usable after the reader is closed.
        /// </summary>
        protected class MenuItem {
            private int _itemID;
            private string _title;
            private bool _inactive;
            private bool _restricted;

            public MenuItem(int itemID, string title, bool inactive, bool restricted) {
                _itemID = itemID;
                _title = title;
                _inactive = inactive;
                _restricted = restricted;
            }

            public int ItemID {
                get {
                    return _itemID;
                }
            }

            public string Title {
                get {
                    return _title;
                }
            }

            public bool Inactive {
                get {
                    return _inactive;
                }
            }

            public bool Restricted {
                get {
                    return _restricted;
                }
            }
        }

        /// <summary>
        /// Users who can view inactive items always get a fresh build, so cached output never
        /// contains inactive entries or their markers.
        /// </summary>
        public override bool ShouldCache {
            get {
                return !this.LanraZoUser.CanViewInactiveItems;
            }
        }

        /// <summary>
        /// For example, site 3 and item 12 give "Site3Item12Menu". The key uses the page's item
        /// even when the control config supplies an ItemID.
        /// </summary>
        public override string CacheKey {
            get {
                return "Site" + this.LanraZoItem.SiteID + "Item" + this.LanraZoItem.ItemID + "Menu";
            }
        }

        /// <summary>
        ///Uncaches the menu for the page. 
        /// </summary>
        /// <param name="page"></param>
        public static void RemoveFromCache(LanraZoItem contentItem, LanraZoPage page) {
            // current page
            page.Cache.Remove("Site" + page.SiteID + "Item" + contentItem.ItemID + "Menu");

            // parent page is a top menu item for this page
            page.Cache.Remove("Site" + page.SiteID + "Item" + contentItem.ParentID + "Menu");
        }
    }
}
