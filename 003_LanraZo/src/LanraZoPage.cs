/*
 * Base page that builds each request's layout from site, module and type configuration. The
 * constructor loads site settings; OnInit reads the query string, loads the item and user,
 * switches to error module types when the item is missing, inactive or restricted, resolves module
 * and type config, and fills seven layout regions with user controls. CSS files, script files and
 * on-load scripts from the module, the type and each control gather in three lists that
 * OnPreRender binds to repeaters. OnPreRender then shows each region only if one of its controls
 * should render. With File media, rendering goes to Utility.SaveToFile through the ISaveable
 * methods instead of the response.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections;
using System.Configuration;

namespace LanraZo
{
	public class LanraZoPage : Page, ISaveable
	{
		#region Fields - HTML Controls
		/// <summary>
		/// Bound in OnPreRender to the three gathered lists of CSS files, script files and on-load
		/// scripts.
		/// </summary>
		protected Repeater CssFileRepeater;
		protected Repeater JavascriptFileRepeater;
		protected Repeater JavascriptOnLoadRepeater;

		/// <summary>
		/// Layout regions; LoadContainers fills the inner divs and the middle placeholder, and
		/// OnPreRender hides any that have nothing to render.
		/// </summary>
		protected HtmlGenericControl TopDiv;
		protected HtmlGenericControl TopLeftDiv;
		protected HtmlGenericControl TopRightDiv;

		protected HtmlContainerControl MainDiv;
		protected HtmlGenericControl MainLeftDiv;
		protected HtmlGenericControl MainMiddleDiv;
		protected HtmlForm MainMiddleForm;
		protected PlaceHolder MainMiddlePlaceHolder;
		protected HtmlGenericControl MainRightDiv;

		protected HtmlGenericControl BottomDiv;
		protected HtmlGenericControl BottomLeftDiv;
		protected HtmlGenericControl BottomRightDiv;
		#endregion

		#region Fields - Configurable Defaults
		/// <summary>
		/// Set once per page instance by the constructor from Site.config, with the fallback values
		/// passed to Utility where a setting is read.
		/// </summary>
		private string _siteName;
		private int _siteID;
		private int _defaultModuleID;
		private int _defaultTypeID;
		private int _defaultItemID;
		private DateTime _defaultDisplayDate;
		private string _defaultMedia;
		private int _errorModuleID;
		private int _pageNotFoundErrorTypeID;
		private int _pageRestrictedErrorTypeID;
		private int _pageInactiveErrorTypeID;
		private int _viewAuthorityLevel;
		private int _editAuthorityLevel;
		#endregion

		#region Fields - Querystring Variables
		/// <summary>
		/// Read from the query string in OnInit; _moduleID and _typeID may then be overwritten with
		/// error values.
		/// </summary>
		private int _moduleID;
		private int _typeID;
		private int _itemID;
		private DateTime _displayDate;
		private MediaType _media;
		#endregion

		#region Fields - Configuration Objects
		/// <summary>
		/// Resolved in OnInit; _typeConfig must be set before LoadContainers runs, as every region
		/// lookup reads it.
		/// </summary>
		private LanraZoSiteConfig _siteConfig;
		private LanraZoModuleConfig _moduleConfig;
		private LanraZoTypeConfig _typeConfig;
		#endregion

		#region Fields - Page Titles
		private string _siteTitle;
		private string _pageTitle;
		#endregion

		#region Fields - List/Array properties
		/// <summary>
		/// Entries are appended in order: module files, then type files, then each loaded control's
		/// files.
		/// </summary>
		private IList _cssFileList;
		private IList _javascriptFileList;
		private IList _javascriptOnLoadList;
		#endregion

		#region Fields - Authority Objects
		private LanraZoItem _lanraZoItem;
		private LanraZoUser _lanraZoUser;
		/// <summary>
		/// Compared with _viewAuthorityLevel and _editAuthorityLevel in OnInit to choose the
		/// restricted or inactive error page.
		/// </summary>
		private int _userAuthority;
		#endregion

		#region Fields - Properties
		/// <summary>
		/// Opened on first use of DatabaseConnection and closed in OnUnload.
		/// </summary>
		private SqlConnection _connection;
		#endregion

		#region Constructor
		public LanraZoPage()
		{
			// The Site.config path is the SitePath app setting plus "/Site.config".
			_siteConfig = LanraZoSiteConfig.GetLanraZoSiteConfig(ConfigurationSettings.AppSettings["SitePath"] + "/Site.config");
			_siteName = _siteConfig.SiteName;
			_siteID = _siteConfig.SiteID;
			// Module and type 0 mean none was given; OnInit treats module 0 as the item's own page
			// and takes the type from the item.
			_defaultModuleID = 0;
			_defaultTypeID = 0;
			_defaultItemID = Utility.GetInt(_siteConfig.Settings["DefaultItemID"], 0);
			// Today's date with the time cut off, used when the query string has no date.
			_defaultDisplayDate = DateTime.Now.Date;
			_defaultMedia = Utility.GetString(_siteConfig.Settings["DefaultMedia"], "screen").ToLower();
			_errorModuleID = Utility.GetInt(_siteConfig.Settings["ErrorModuleID"], 100);
			_pageNotFoundErrorTypeID = Utility.GetInt(_siteConfig.Settings["PageNotFoundErrorTypeID"], 1);
			_pageRestrictedErrorTypeID = Utility.GetInt(_siteConfig.Settings["PageRestrictedErrorTypeID"], 2);
			_pageInactiveErrorTypeID = Utility.GetInt(_siteConfig.Settings["PageInactiveErrorTypeID"], 3);
			_viewAuthorityLevel = Utility.GetInt(_siteConfig.Settings["ViewAuthorityLevel"], 1);
			_editAuthorityLevel = Utility.GetInt(_siteConfig.Settings["EditAuthorityLevel"], 2);
			_cssFileList = new ArrayList();
			_javascriptFileList = new ArrayList();
			_javascriptOnLoadList = new ArrayList();
		}
		#endregion

		#region Properties
		public string SiteName { get { return _siteName; } }
		public string SitePath { get { return "Sites/" + _siteName; } }
		public int SiteID { get { return _siteID; } }
		/// <summary>
		/// Reads the loaded item rather than the query string, so after a not-found fallback it
		/// returns the default item's ID.
		/// </summary>
		public int ItemID { get { return LanraZoItem.ItemID; } }
		public int DefaultItemID { get { return _defaultItemID; } }
		public int ModuleID { get { return _moduleID; } }
		public int TypeID { get { return _typeID; } }
		public DateTime DisplayDate { get { return _displayDate; } }
		public MediaType Media { get { return _media; } }
		public LanraZoSiteConfig LanraZoSiteConfig { get { return _siteConfig; } }
		public LanraZoModuleConfig LanraZoModuleConfig { get { return _moduleConfig; } }
		public LanraZoTypeConfig LanraZoTypeConfig { get { return _typeConfig; } }
		public LanraZoItem LanraZoItem { get { return _lanraZoItem; } }
		public LanraZoUser LanraZoUser { get { return _lanraZoUser; } }
		public int UserAuthority { get { return _userAuthority; } }
		public string SiteTitle { get { return _siteTitle; } set { _siteTitle = value; } }
		public string PageTitle { get { return _pageTitle; } set { _pageTitle = value; } }

		public SqlConnection DatabaseConnection
		{
			get
			{
				// Built for _lanraZoUser on first access and reused for the rest of the request,
				// so it is meant for use after OnInit has loaded the user.
				if (_connection == null) _connection = LanraZoDatabase.GetConnectionForUser(_lanraZoUser);
				return _connection;
			}
		}
		#endregion

		#region Page Events
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Each query-string value falls back to the matching default; for example a request
			// with no item parameter loads _defaultItemID.
			_moduleID = Utility.GetInt(Request.QueryString["module"], _defaultModuleID);
			_typeID = Utility.GetInt(Request.QueryString["type"], _defaultTypeID);
			_itemID = Utility.GetInt(Request.QueryString["item"], _defaultItemID);
			_displayDate = Utility.GetDateTime(Request.QueryString["date"], _defaultDisplayDate);

			string mediaString = Utility.GetString(Request.QueryString["media"], _defaultMedia);
			// Only the text after the last comma counts: "screen,print" gives "print"; with no
			// comma LastIndexOf returns -1, so the whole string is used.
			_media = Utility.GetMediaType(mediaString.Substring(mediaString.LastIndexOf(",") + 1).ToLower());

			_lanraZoUser = LanraZoUser.GetLanraZoUser();
			_lanraZoItem = LanraZoItem.GetLanraZoItem(_itemID, _siteID, this);

			// A missing item is replaced by the default item shown in the error module's
			// page-not-found type.
			if (!_lanraZoItem.Exists)
			{
				_moduleID = _errorModuleID;
				_typeID = _pageNotFoundErrorTypeID;
				_itemID = _defaultItemID;
				_lanraZoItem = LanraZoItem.GetLanraZoItem(_itemID, _siteID, this);
			}

			// Only when no module was asked for does the item's own type decide the layout; after
			// the not-found fallback the module is the error module, so the error type stays.
			if (_lanraZoItem.Exists && _moduleID == _defaultModuleID) _typeID = _lanraZoItem.TypeID;

			// Authority is looked up for the item's lineage with its own ID appended, e.g. lineage
			// "1,5" and item 9 give "1,5,9".
			_userAuthority = _lanraZoUser.GetAuthorityForLineage(_lanraZoItem.Lineage + "," + _itemID);

			// Inactive is checked before restricted, and needs edit authority; with the defaults a
			// user at level 1 sees an inactive item's page as the inactive error.
			if (_moduleID == _defaultModuleID)
			{
				if (this.LanraZoItem.Inactive && _userAuthority < _editAuthorityLevel)
				{
					_moduleID = _errorModuleID;
					_typeID = _pageInactiveErrorTypeID;
				}
				else if (this.LanraZoItem.Restricted && _userAuthority < _viewAuthorityLevel)
				{
					_moduleID = _errorModuleID;
					_typeID = _pageRestrictedErrorTypeID;
				}
			}

			// The file lists below follow this final module and type, so error pages get the error
			// module's files.
			_moduleConfig = _siteConfig.GetLanraZoModuleConfig(_moduleID);

			#region Add Appropriate Module Files
			if (_moduleConfig.CssFile != "") _cssFileList.Add(_moduleConfig.CssFile);
			if (_moduleConfig.JavascriptFile != "") _javascriptFileList.Add(_moduleConfig.JavascriptFile);
			if (_moduleConfig.JavascriptOnLoad != "") _javascriptOnLoadList.Add(_moduleConfig.JavascriptOnLoad);
			#endregion

			// Looked up in the module just chosen, so _moduleConfig must be set first.
			_typeConfig = _moduleConfig.GetLanraZoTypeConfig(_typeID);

			#region Add Appropriate Type Files
			if (_typeConfig.CssFile != "") _cssFileList.Add(_typeConfig.CssFile);
			if (_typeConfig.JavascriptFile != "") _javascriptFileList.Add(_typeConfig.JavascriptFile);
			if (_typeConfig.JavascriptOnLoad != "") _javascriptOnLoadList.Add(_typeConfig.JavascriptOnLoad);
			#endregion

			// Site title falls back from type to module to site; an empty string at one level
			// means "not set".
			_siteTitle = (_typeConfig.SiteTitle != "") ? _typeConfig.SiteTitle : (_moduleConfig.SiteTitle != "") ? _moduleConfig.SiteTitle : _siteConfig.SiteTitle;
			// Page title has no site-level fallback, so it stays as the module's value, possibly
			// empty, if the type gives none.
			_pageTitle = (_typeConfig.PageTitle != "") ? _typeConfig.PageTitle : _moduleConfig.PageTitle;

			// Runs after the file lists hold module and type entries, so control files land after
			// them.
			LoadContainers();
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			#region Bind Files
			// Bound here rather than in OnInit so files added by LoadControls are included.
			CssFileRepeater.DataSource = _cssFileList;
			CssFileRepeater.DataBind();

			JavascriptFileRepeater.DataSource = _javascriptFileList;
			JavascriptFileRepeater.DataBind();

			JavascriptOnLoadRepeater.DataSource = _javascriptOnLoadList;
			JavascriptOnLoadRepeater.DataBind();
			#endregion

			#region Set Main Layout
			// Each region's visibility depends on its controls' ShouldRender at this point in the
			// lifecycle; a wrapper div shows if either of its halves does.
			TopLeftDiv.Visible = DoesContainerContainAControlToRender(TopLeftDiv);
			TopRightDiv.Visible = DoesContainerContainAControlToRender(TopRightDiv);
			TopDiv.Visible = (TopLeftDiv.Visible || TopRightDiv.Visible);

			MainLeftDiv.Visible = DoesContainerContainAControlToRender(MainLeftDiv);
			MainMiddlePlaceHolder.Visible = DoesContainerContainAControlToRender(MainMiddlePlaceHolder);
			MainRightDiv.Visible = DoesContainerContainAControlToRender(MainRightDiv);

			BottomLeftDiv.Visible = DoesContainerContainAControlToRender(BottomLeftDiv);
			BottomRightDiv.Visible = DoesContainerContainAControlToRender(BottomRightDiv);
			BottomDiv.Visible = (BottomLeftDiv.Visible || BottomRightDiv.Visible);
			#endregion
		}

		protected override void OnUnload(EventArgs e)
		{
			base.OnUnload(e);
			// Only a connection that DatabaseConnection actually opened is closed.
			if (_connection != null) _connection.Close();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// For each of the seven regions, unless the type marks it empty, controls come from the
		/// first non-empty list among the type, the module's default type and the site's default
		/// type. A BlockInheritance flag on the type stops both fallbacks, and one on the module's
		/// default type stops only the site fallback.
		/// </summary>
		private void LoadContainers()
		{
			if (!_typeConfig.IsTopLeftContainerEmpty)
			{
				// Example: type list empty, module default list empty, site default list non-empty
				// and no blocking flags, so the site's controls are loaded here.
				if (_typeConfig.TopLeftControlList.Count > 0)
					LoadControls(_typeConfig.TopLeftControlList, TopLeftDiv);
				else if (_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.TopLeftControlList.Count > 0 && !_typeConfig.BlockInheritance)
					LoadControls(_moduleConfig.DefaultType.TopLeftControlList, TopLeftDiv);
				else if (_siteConfig.DefaultType != null && _siteConfig.DefaultType.TopLeftControlList.Count > 0 && !_typeConfig.BlockInheritance && !(_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.BlockInheritance))
					LoadControls(_siteConfig.DefaultType.TopLeftControlList, TopLeftDiv);
			}

			if (!_typeConfig.IsTopRightContainerEmpty)
			{
				if (_typeConfig.TopRightControlList.Count > 0)
					LoadControls(_typeConfig.TopRightControlList, TopRightDiv);
				else if (_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.TopRightControlList.Count > 0 && !_typeConfig.BlockInheritance)
					LoadControls(_moduleConfig.DefaultType.TopRightControlList, TopRightDiv);
				else if (_siteConfig.DefaultType != null && _siteConfig.DefaultType.TopRightControlList.Count > 0 && !_typeConfig.BlockInheritance && !(_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.BlockInheritance))
					LoadControls(_siteConfig.DefaultType.TopRightControlList, TopRightDiv);
			}

			if (!_typeConfig.IsMainLeftContainerEmpty)
			{
				if (_typeConfig.MainLeftControlList.Count > 0)
					LoadControls(_typeConfig.MainLeftControlList, MainLeftDiv);
				else if (_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.MainLeftControlList.Count > 0 && !_typeConfig.BlockInheritance)
					LoadControls(_moduleConfig.DefaultType.MainLeftControlList, MainLeftDiv);
				else if (_siteConfig.DefaultType != null && _siteConfig.DefaultType.MainLeftControlList.Count > 0 && !_typeConfig.BlockInheritance && !(_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.BlockInheritance))
					LoadControls(_siteConfig.DefaultType.MainLeftControlList, MainLeftDiv);
			}

			if (!_typeConfig.IsMainMiddleContainerEmpty)
			{
				if (_typeConfig.MainMiddleControlList.Count > 0)
					LoadControls(_typeConfig.MainMiddleControlList, MainMiddlePlaceHolder);
				else if (_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.MainMiddleControlList.Count > 0 && !_typeConfig.BlockInheritance)
					LoadControls(_moduleConfig.DefaultType.MainMiddleControlList, MainMiddlePlaceHolder);
				else if (_siteConfig.DefaultType != null && _siteConfig.DefaultType.MainMiddleControlList.Count > 0 && !_typeConfig.BlockInheritance && !(_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.BlockInheritance))
					LoadControls(_siteConfig.DefaultType.MainMiddleControlList, MainMiddlePlaceHolder);
			}

			if (!_typeConfig.IsMainRightContainerEmpty)
			{
				if (_typeConfig.MainRightControlList.Count > 0)
					LoadControls(_typeConfig.MainRightControlList, MainRightDiv);
				else if (_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.MainRightControlList.Count > 0 && !_typeConfig.BlockInheritance)
					LoadControls(_moduleConfig.DefaultType.MainRightControlList, MainRightDiv);
				else if (_siteConfig.DefaultType != null && _siteConfig.DefaultType.MainRightControlList.Count > 0 && !_typeConfig.BlockInheritance && !(_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.BlockInheritance))
					LoadControls(_siteConfig.DefaultType.MainRightControlList, MainRightDiv);
			}

			if (!_typeConfig.IsBottomLeftContainerEmpty)
			{
				if (_typeConfig.BottomLeftControlList.Count > 0)
					LoadControls(_typeConfig.BottomLeftControlList, BottomLeftDiv);
				else if (_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.BottomLeftControlList.Count > 0 && !_typeConfig.BlockInheritance)
					LoadControls(_moduleConfig.DefaultType.BottomLeftControlList, BottomLeftDiv);
				else if (_siteConfig.DefaultType != null && _siteConfig.DefaultType.BottomLeftControlList.Count > 0 && !_typeConfig.BlockInheritance && !(_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.BlockInheritance))
					LoadControls(_siteConfig.DefaultType.BottomLeftControlList, BottomLeftDiv);
			}

			if (!_typeConfig.IsBottomRightContainerEmpty)
			{
				if (_typeConfig.BottomRightControlList.Count > 0)
					LoadControls(_typeConfig.BottomRightControlList, BottomRightDiv);
				else if (_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.BottomRightControlList.Count > 0 && !_typeConfig.BlockInheritance)
					LoadControls(_moduleConfig.DefaultType.BottomRightControlList, BottomRightDiv);
				else if (_siteConfig.DefaultType != null && _siteConfig.DefaultType.BottomRightControlList.Count > 0 && !_typeConfig.BlockInheritance && !(_moduleConfig.DefaultType != null && _moduleConfig.DefaultType.BlockInheritance))
					LoadControls(_siteConfig.DefaultType.BottomRightControlList, BottomRightDiv);
			}
		}

		/// <summary>
		/// Loads each configured user control into the container in list order, wires it to this
		/// page and its config, and collects its files.
		/// </summary>
		private void LoadControls(IList controlList, Control container)
		{
			foreach (LanraZoControlConfig lanraZoControlConfig in controlList)
			{
				// Controls for another media are skipped; a control with media All is always
				// loaded.
				if ((lanraZoControlConfig.Media != Media && lanraZoControlConfig.Media != MediaType.All)) continue;

				LanraZoBaseUserControl lanraZoUC = LoadControl(lanraZoControlConfig.ControlFile) as LanraZoBaseUserControl;
				// Any control file whose class is not a LanraZoBaseUserControl stops the request
				// with an ApplicationException naming the file.
				if (lanraZoUC == null) throw (new ApplicationException("User Control must inherit from LanraZoBaseUserControl. (" + lanraZoControlConfig.ControlFile + ")"));

				// ControlName becomes the control's ID, so two controls with the same name in one
				// container would share an ID.
				lanraZoUC.ID = lanraZoControlConfig.ControlName;
				lanraZoUC.LanraZoPage = this;
				lanraZoUC.LanraZoControlConfig = lanraZoControlConfig;
				lanraZoUC.ParentControl = container;

				#region Add Appropriate Control Files
				// Control files are appended per loaded control, so a control used twice adds its
				// files twice.
				if (lanraZoControlConfig.CssFile != string.Empty) _cssFileList.Add(lanraZoControlConfig.CssFile);
				if (lanraZoControlConfig.JavaScriptFile != string.Empty) _javascriptFileList.Add(lanraZoControlConfig.JavaScriptFile);
				if (lanraZoControlConfig.JavascriptOnLoad != string.Empty) _javascriptOnLoadList.Add(lanraZoControlConfig.JavascriptOnLoad);
				#endregion

				// Added last, after its page, config and parent are set.
				container.Controls.Add(lanraZoUC);
			}
		}

		/// <summary>
		/// The foreach casts every child to LanraZoBaseUserControl, so a region must hold only
		/// controls added by LoadControls; an empty region returns false.
		/// </summary>
		private bool DoesContainerContainAControlToRender(Control container)
		{
			foreach (LanraZoBaseUserControl lanraZoUC in container.Controls)
				if (lanraZoUC.ShouldRender) return true;

			return false;
		}

		/// <summary>
		/// Reads the Visible flags set in OnPreRender, so it gives the layout class only once that
		/// step has run. For example, left and middle visible with right hidden gives
		/// "twoColumnLeftLayout"; left and right with the middle hidden gives "oneColumnLayout".
		/// </summary>
		protected string GetMainDivCssClass()
		{
			if (MainLeftDiv.Visible && MainMiddlePlaceHolder.Visible && MainRightDiv.Visible) return "threeColumnLayout";
			else if (MainLeftDiv.Visible && MainMiddlePlaceHolder.Visible) return "twoColumnLeftLayout";
			else if (MainMiddlePlaceHolder.Visible && MainRightDiv.Visible) return "twoColumnRightLayout";
			else return "oneColumnLayout";
		}

		/// <summary>
		/// These four helpers return an image tag under the SitePath app setting when the flag is
		/// true, and an empty string otherwise.
		/// </summary>
		public string GetLargeRestrictedImg(bool isRestricted)
		{
			return isRestricted ? "<img src=\"" + ConfigurationSettings.AppSettings["SitePath"] + "/images/restrictedLargeIcon.gif\" alt=\"Restricted\" />" : "";
		}

		public string GetSmallRestrictedImg(bool isRestricted)
		{
			return isRestricted ? "<img src=\"" + ConfigurationSettings.AppSettings["SitePath"] + "/images/restrictedIcon.gif\" alt=\"Restricted\" />" : "";
		}

		public string GetLargeInactiveImg(bool isInactive)
		{
			return isInactive ? "<img src=\"" + ConfigurationSettings.AppSettings["SitePath"] + "/images/inactiveLargeIcon.gif\" alt=\"Inactive\" />" : "";
		}

		public string GetSmallInactiveImg(bool isInactive)
		{
			return isInactive ? "<img src=\"" + ConfigurationSettings.AppSettings["SitePath"] + "/images/inactiveIcon.gif\" alt=\"Inactive\" />" : "";
		}
		#endregion

		#region URL Methods
		/// <summary>
		/// Links to the current page with its module, type and item, HTML-encoded.
		/// </summary>
		public string GetUrl()
		{
			return GetUrl(ModuleID, TypeID, ItemID, true);
		}
		public string GetUrl(string moduleName)
		{
			return GetUrl(moduleName, "");
		}
		public string GetUrl(string moduleName, string typeName)
		{
			return GetUrl(moduleName, typeName, true);
		}
		public string GetUrl(string moduleName, string typeName, int itemID)
		{
			return GetUrl(moduleName, typeName, itemID, true);
		}
		public string GetUrl(string moduleName, string typeName, bool htmlEncode)
		{
			// Name-based links keep the current item, or the default item when the current one
			// does not exist.
			int itemID = _lanraZoItem.Exists ? _lanraZoItem.ItemID : _defaultItemID;
			return GetUrl(moduleName, typeName, itemID, htmlEncode);
		}
		public string GetUrl(string moduleName, string typeName, int itemID, bool htmlEncode)
		{
			int moduleID = this.LanraZoSiteConfig.GetModuleID(moduleName);
			// An empty type name gives type 0, so the link carries no type and the module's own
			// default applies.
			int typeID = (typeName != "") ? this.LanraZoSiteConfig.GetTypeID(moduleName, typeName) : _defaultTypeID;

			return GetUrl(moduleID, typeID, itemID, htmlEncode);
		}
		public string GetUrl(int moduleID, int typeID, int itemID, bool htmlEncode)
		{
			// For example module 3, type 5, item 42 gives "page.aspx?module=3&type=5&item=42".
			string url = "page.aspx?module=" + moduleID + "&type=" + typeID + "&item=" + itemID;

			// Encoding turns each "&" into "&amp;" for use inside HTML attributes; pass false for
			// redirects or script.
			if (htmlEncode) return HttpUtility.HtmlEncode(url);
			else return url;
		}
		#endregion

		/// <summary>
		/// Changes the method of the form around the middle region.
		/// </summary>
		public void SetFormMethod(string method)
		{
			MainMiddleForm.Method = method;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// With File media the page is handed to Utility.SaveToFile and nothing is written to
			// this writer.
			if (Media == MediaType.File)
				RenderToFile(writer);
			else
				base.Render(writer);
		}

		private void RenderToFile(HtmlTextWriter writer)
		{
			// The page goes in twice: as the page and as the ISaveable that supplies title,
			// styles, head tags and body.
			Utility.SaveToFile(this, this);
		}
	
		public string GetPageTitle()
		{
			return PageTitle;
		}

		/// <summary>
		/// Returns the text of Page.css from the application folder, cached under its full path.
		/// </summary>
		public string GetStyles()
		{
			string filePath = Server.MapPath("Page.css");
			string key = filePath;

			if (Cache[key] == null)
			{
				FileStream in_Stream = null;
				try
				{
					in_Stream = System.IO.File.Open (filePath, FileMode.Open, FileAccess.Read);

					Byte[] fileData = new Byte[in_Stream.Length];
	
					in_Stream.Read (fileData, 0, (int)in_Stream.Length);

					// The file dependency drops the cached text when Page.css changes, and it also
					// expires one day after loading; bytes are decoded as UTF-8.
					Cache.Add(key, Encoding.UTF8.GetString(fileData), new CacheDependency(filePath), DateTime.Now.AddDays(1), TimeSpan.Zero, CacheItemPriority.Normal, null);
				}
				finally
				{
					// Closed in finally so a failed read does not leave the file open.
					if (in_Stream != null) in_Stream.Close ();
				}
			}

			return (string)Cache[key];
		}

		/// <summary>
		/// Writes a generator meta tag and a description meta tag built from the item's summary.
		/// </summary>
		public void WriteCustomHeadTags(HtmlTextWriter writer)
		{
			WriteMetaGeneratorTag(writer);
			WriteMetaDescriptionTag(writer, this.LanraZoItem.Summary);
		}

		public void WriteMetaGeneratorTag(HtmlTextWriter writer)
		{
			// WriteBeginTag leaves the tag open, so the attributes follow and " />" closes it.
			writer.WriteBeginTag("meta");
			writer.WriteAttribute("name", "generator");
			writer.WriteAttribute("content", "LanraZo Editor");
			writer.Write(" />");
		}

		public void WriteMetaDescriptionTag(HtmlTextWriter writer, string description)
		{
			writer.WriteBeginTag("meta");
			writer.WriteAttribute("name", "description");
			// The true argument encodes the description, so quotes and angle brackets in the
			// summary cannot break the tag.
			writer.WriteAttribute("content", description, true);
			writer.Write(" />");
		}

		/// <summary>
		/// Renders only the seven inner regions, not the Top, Main and Bottom wrappers; hidden
		/// regions render nothing.
		/// </summary>
		public void WriteBodyHTML(HtmlTextWriter writer)
		{
			TopLeftDiv.RenderControl(writer);
			TopRightDiv.RenderControl(writer);
			MainLeftDiv.RenderControl(writer);
			MainMiddlePlaceHolder.RenderControl(writer);
			MainRightDiv.RenderControl(writer);
			BottomLeftDiv.RenderControl(writer);
			BottomRightDiv.RenderControl(writer);
		}
	}
}
