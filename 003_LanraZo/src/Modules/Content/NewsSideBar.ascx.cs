/*
 * Lists news entries from dbo.GetSideBarNews for the page item, or for the item given by an
 * integer "newssidebar" query value, and pages through them using the postdate, approval,
 * newsitemid and getpreviousnews query values. During binding, NewsRepeater_ItemCreated hides
 * inactive rows from users with MaxAuthority below 2 and every row past the display limit. It
 * counts the rows it shows and records the post date, approval level and ID of the first and last
 * shown rows in public properties. OnLoad must resolve _itemToGetNewsFor first, because
 * GetScopeType and CacheKey both read it. Output is cached per site and item except for users who
 * see inactive items and for paged requests.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace LanraZo.Modules.Content {
	public class NewsSideBar : LanraZoBaseCachedUserControl {
        
        #region Fields

        /// <summary>
        /// Counts shown rows during binding. It is compared with the limit afterwards to decide the
        /// previous-news link.
        /// </summary>
        private int _visibleNewsItems;
		/// <summary>
		/// This is the hard upper bound. The control config can lower it but never raise it above
		/// 5.
		/// </summary>
		private int _maxVisibleNewsItems = 5;
		/// <summary>
		/// Stays true until the first shown row has been recorded, so the First* values are written
		/// once.
		/// </summary>
		private bool _isFirstNewsItem;

		/// <summary>
		/// Last* values are overwritten by each shown row, so after binding they describe the last
		/// row displayed.
		/// </summary>
		private DateTime _lastNewsItemPostDate;
		private int _lastNewsItemApprovalLevel;
		private int _lastNewsItemItemID;
		/// <summary>
		/// First* values are set from the first row actually shown, not the first row returned,
		/// since hidden rows are skipped.
		/// </summary>
		private DateTime _firstNewsItemPostDate;
		private int _firstNewsItemApprovalLevel;
		private int _firstNewsItemItemID;
		/// <summary>
		/// Both link flags start true and are recomputed in OnLoad after binding when the control
		/// is rebuilt.
		/// </summary>
		private bool _showNextNewsLink;
		private bool _showPreviousNewsLink;
        /// <summary>
        /// Holds the parent ID for a news item and the item's own ID otherwise. It is set in
        /// OnLoad.
        /// </summary>
        private int _newsSideBarToUse;
        /// <summary>
        /// Stays null until OnLoad runs, so GetScopeType, CacheKey and
        /// GetNewsQueryStringInformation must not be called before then.
        /// </summary>
        private LanraZoItem _itemToGetNewsFor;

        /// <summary>
        /// Memo for GetNewsQueryStringInformation. Null means not yet built, while an empty string
        /// is a valid built result.
        /// </summary>
        private string _newsQueryString;

        protected Repeater NewsRepeater;

        #endregion

        public NewsSideBar() {
			_visibleNewsItems = 0;
			_isFirstNewsItem = true;
			ShowNextNewsLink = true;
			ShowPreviousNewsLink = true;
            _newsQueryString = null;
        }

        #region Properties

        /// <summary>
        /// These First/Last values are set while NewsRepeater binds and are only meaningful after
        /// OnLoad's DataBind.
        /// </summary>
        public DateTime LastNewsItemPostDate {
			get {
                return _lastNewsItemPostDate;
            }
            set {
                _lastNewsItemPostDate = value; 
            }
		}

		public int LastNewsItemApprovalLevel {
            get {
                return _lastNewsItemApprovalLevel;
            }
            set {
                _lastNewsItemApprovalLevel = value; 
            }
		}

		public int LastNewsItemItemID {
			get {
                return _lastNewsItemItemID;
            }
            set {
                _lastNewsItemItemID = value; 
            }
		}

		public DateTime FirstNewsItemPostDate {
            get {
                return _firstNewsItemPostDate;
            }
            set {
                _firstNewsItemPostDate = value; 
            }
		}

		public int FirstNewsItemApprovalLevel {
            get {
                return _firstNewsItemApprovalLevel;
            }
            set {
                _firstNewsItemApprovalLevel = value; 
            }
		}

		public int FirstNewsItemItemID {
			get {
                return _firstNewsItemItemID;
            }
            set {
                _firstNewsItemItemID = value; 
            }
		}

		public bool ShowNextNewsLink {
            get {
                return _showNextNewsLink;
            }
            set {
                _showNextNewsLink = value; 
            }
		}

		public bool ShowPreviousNewsLink {
			 get {
                return _showPreviousNewsLink;
            }
            set {
                _showPreviousNewsLink = value; 
            }
		}

        protected int NewsSideBarToUse {
            get {
                return _newsSideBarToUse;
            }
            set {
                _newsSideBarToUse = value;
            }
        }

        #endregion

        #region Events

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            // Attached in OnInit so it runs for every row bound in OnLoad.
            NewsRepeater.ItemCreated += new RepeaterItemEventHandler(NewsRepeater_ItemCreated);
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            // An integer "newssidebar" value switches the control to that item on the current
            // site. Any other value keeps the page item.
            if(Utility.IsInt(Request.QueryString["newssidebar"])) {
                _itemToGetNewsFor = LanraZoItem.GetLanraZoItem(Convert.ToInt32(Request.QueryString["newssidebar"]), this.LanraZoPage.SiteID, this.LanraZoPage);
            }
            else {
                _itemToGetNewsFor = this.LanraZoItem;
            }

            // For example, news item 88 under parent 20 gives 20, and a section page with ID 20
            // also gives 20.
            this.NewsSideBarToUse = (_itemToGetNewsFor.Type == ItemType.News) ? 
                _itemToGetNewsFor.ParentID : _itemToGetNewsFor.ItemID;
            
            if(!ShouldCache || !IsCached) {
                // For example, a configured MaxVisibleNewsItems of 3 gives min(5, 3) = 3, and 10
                // gives 5.
                _maxVisibleNewsItems = Math.Min(_maxVisibleNewsItems, Utility.GetInt(this.LanraZoControlConfig["MaxVisibleNewsItems"], _maxVisibleNewsItems));

                SqlCommand command = DatabaseConnection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "dbo.GetSideBarNews";
                command.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;
                command.Parameters.Add("@ItemID", SqlDbType.Int).Value = _itemToGetNewsFor.ItemID;
				command.Parameters.Add("@SectionID", SqlDbType.Int).Value = _itemToGetNewsFor.SectionID;
				command.Parameters.Add("@Scope", SqlDbType.Int).Value = this.GetScopeType();
				
				// Each paging cursor value is passed only when it parses as the expected type.
				// Otherwise DBNull is sent.
				command.Parameters.Add("@LastPostDate", SqlDbType.SmallDateTime).Value = (Utility.IsSqlDate(Request.QueryString["postdate"])) 
					? Convert.ToDateTime(Request.QueryString["postdate"]) : Convert.DBNull;

				command.Parameters.Add("@LastApprovalTypeID", SqlDbType.Int).Value = (Utility.IsInt(Request.QueryString["approval"])) 
					? Convert.ToInt32(Request.QueryString["approval"]) : Convert.DBNull;

				command.Parameters.Add("@LastItemID", SqlDbType.Int).Value = (Utility.IsInt(Request.QueryString["newsitemid"])) 
					? Convert.ToInt32(Request.QueryString["newsitemid"]) : Convert.DBNull;

				command.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = this.LanraZoUser.CanViewInactiveItems;
				
				// Accepts "true" or "false" in any case. A missing or any other value sends
				// DBNull.
				object getPreviousNews = Convert.DBNull;
				if (string.Compare(Request.QueryString["getpreviousnews"], "true", true) == 0) {
					getPreviousNews = true;
				}
				else if (string.Compare(Request.QueryString["getpreviousnews"], "false", true) == 0) {
					getPreviousNews = false;
				}
				command.Parameters.Add("@GetPreviousNews", SqlDbType.Bit).Value = getPreviousNews;

                SqlDataReader dataReader = null;
                try {

                    if(DatabaseConnection.State == ConnectionState.Closed) {
                        DatabaseConnection.Open();
                    }

                    // DataBind raises NewsRepeater_ItemCreated for each row, which updates the
                    // counters and cursor values before this block finishes.
                    dataReader = command.ExecuteReader();

                    NewsRepeater.DataSource = dataReader;
                    NewsRepeater.DataBind();
                }
                finally {
                    if(null != dataReader) {
                        dataReader.Close();
                    }
                }

				// The previous-news link appears only when the limit was reached. With a limit of
				// 5, five shown rows give true and three give false.
				ShowPreviousNewsLink = (_visibleNewsItems >= _maxVisibleNewsItems);
				// The next-news link appears on any request that carries a getpreviousnews value,
				// whatever its text.
				ShowNextNewsLink = (null == Request.QueryString["getpreviousnews"]) ? false : true;
				
                // Hidden when no rows came back, or when a user with MaxAuthority below 2 had
                // every row hidden as inactive.
                NewsRepeater.Visible = 
                    (NewsRepeater.Items.Count == 0 || this.LanraZoPage.LanraZoUser.MaxAuthority < 2 && _visibleNewsItems == 0) 
                    ? false : true;

                if(!NewsRepeater.Visible) {
                    HideControl();
                }
            }
            else {
                // An empty cached entry means an earlier build hid the control, so it is hidden
                // again without re-caching.
                if(IsCacheEmpty) {
                    HideControlWithoutCaching();
                }
            }
        }

        private void NewsRepeater_ItemCreated(object sender, RepeaterItemEventArgs e) {
            if(e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem) {
                return;
            }
            
            IDataRecord record = e.Item.DataItem as IDataRecord;
            if(null == record) {
                throw new ApplicationException("Invalid IDataRecord.");
            }

            // Inactive rows are hidden from users below authority 2 and are not counted toward the
            // limit.
            if(Convert.ToBoolean(record["Inactive"]) && this.LanraZoUser.MaxAuthority < 2) {
                e.Item.Visible = false;
            }
            else {
                // Rows past the limit are hidden rather than dropped, so NewsRepeater.Items.Count
                // still includes them.
                if (_visibleNewsItems < _maxVisibleNewsItems) {
                    e.Item.Visible = true;

                    _visibleNewsItems++;

                    if (_isFirstNewsItem) {
                        FirstNewsItemPostDate = (DateTime)record["PostDate"];
                        FirstNewsItemApprovalLevel = (int)record["ApprovalTypeID"];
                        FirstNewsItemItemID = (int)record["ItemID"];
                        _isFirstNewsItem = false;
                    }

                    LastNewsItemPostDate = (DateTime)record["PostDate"];
                    LastNewsItemApprovalLevel = (int)record["ApprovalTypeID"];
                    LastNewsItemItemID = (int)record["ItemID"];
                }
                else {
                    e.Item.Visible = false;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The section, section news, home and section calendar page types give Site when the
        /// item's SectionID equals the site's DefaultItemID setting, and Section otherwise. All
        /// other item types give Parent.
        /// </summary>
        protected ScopeType GetScopeType () {
            if (_itemToGetNewsFor.Type == ItemType.SectionPage 
            || _itemToGetNewsFor.Type == ItemType.SectionNewsPage 
            || _itemToGetNewsFor.Type == ItemType.HomePage
            || _itemToGetNewsFor.Type == ItemType.SectionCalendarPage
            ) {
                return (_itemToGetNewsFor.SectionID == Convert.ToInt32 (this.LanraZoPage.LanraZoSiteConfig.GetSetting("DefaultItemID"))) ? ScopeType.Site : ScopeType.Section;
            }
            else {
                return ScopeType.Parent;
            }
        }

        /// <summary>
        /// Rebuilds the current paging values as "&amp;amp;name=value" pairs for use inside HTML
        /// links, built once per request. For example, approval=2 and newsitemid=88 give
        /// "&amp;amp;approval=2&amp;amp;newsitemid=88". Only postdate and getpreviousnews are
        /// URL-encoded, since the other two have passed an integer check.
        /// </summary>
        protected string GetNewsQueryStringInformation () {
            if(null != _newsQueryString) {
                return _newsQueryString;
            }

            _newsQueryString = string.Empty;
            if (Utility.IsSqlDate(Request.QueryString["postdate"])) {
                _newsQueryString += "&amp;postdate=" + HttpUtility.UrlEncode(Request.QueryString["postdate"]);
            }
            if (Utility.IsInt(Request.QueryString["approval"])) {
                _newsQueryString += "&amp;approval=" + Request.QueryString["approval"];
            }
            if (Utility.IsInt(Request.QueryString["newsitemid"])) {
                _newsQueryString += "&amp;newsitemid=" + Request.QueryString["newsitemid"];
            }
            if (null != Request.QueryString["getpreviousnews"]) {
                _newsQueryString += "&amp;getpreviousnews=" + HttpUtility.UrlEncode(Request.QueryString["getpreviousnews"]);
            }

            return _newsQueryString;
        }

        #endregion

        #region Static Cache Methods

        /// <summary>
        /// Returns if the system should cache the control. 
        /// If the user can view inactive items and that cache is served, the inactive item marker will not be there.
        /// </summary>
        public override bool ShouldCache {
            // Paged requests, meaning those with any getpreviousnews value, are never cached, so
            // the cache holds only the first page.
            get {
                return !(this.LanraZoUser.CanViewInactiveItems)
                    && null == Request.QueryString["getpreviousnews"];// Do not cache paging
            }
        }

        /// <summary>
        /// String that uniquely identifies a cache on this control on this item for this site.
        /// </summary>
        public override string CacheKey {
            get {
                // Section and section news pages key by SectionID, and other items by their own
                // ID. For example, a section page with SectionID 7 on site 1 gives
                // "Site1Item7NewsSideBar".
                int itemID = (_itemToGetNewsFor.Type == ItemType.SectionNewsPage 
                    || _itemToGetNewsFor.Type == ItemType.SectionPage) ? _itemToGetNewsFor.SectionID : _itemToGetNewsFor.ItemID;
                
                return "Site" + this.LanraZoItem.SiteID + "Item" + itemID + "NewsSideBar";
            }
        }

        /// <summary>
        /// Static function to allow any control that affects the other items to remove a cache from this control
        /// </summary>
        /// <param name="page"></param>
        public static void RemoveFromCache (LanraZoItem newsItem, LanraZoPage page) {
            // Removes the entries keyed by the news item's own ID and by its parent's ID, the
            // latter being the key used when the sidebar is shown for the parent page.
            page.Cache.Remove("Site" + page.SiteID + "Item" + newsItem.ItemID + "NewsSideBar");

            page.Cache.Remove("Site" + page.SiteID + "Item" + newsItem.ParentID + "NewsSideBar");
        }

        #endregion
    } // End Class NewsSideBar
}
