/*
 * Loads a site's settings from an XML file once and keeps them in the ASP.NET cache, keyed by the
 * file name. A file dependency drops the cached copy when the file changes. The private
 * constructor forces callers through GetLanraZoSiteConfig, which runs LoadSiteConfig before
 * caching. Lookups scan the module list and, in the two-name methods, that module's types or
 * groups.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using System.Web.Caching;
using System.Xml;

namespace LanraZo
{
	public class LanraZoSiteConfig
	{
		private int _siteID;
		private string _siteName;
		private string _siteTitle;
		private NameValueCollection _settings;
		private LanraZoTypeConfig _defaultType;
		private IList _moduleList;

		#region Constructors
		/// <summary>
		/// The constructor is private so that instances come only from GetLanraZoSiteConfig.
		/// </summary>
		private LanraZoSiteConfig()
		{
			_settings = new NameValueCollection();
			_moduleList = new ArrayList();
		}
		#endregion

		#region Properties
		public int SiteID {get {return _siteID;} }
		public string SiteName {get {return _siteName;} }
		public string SiteTitle {get {return _siteTitle;} }
		public NameValueCollection Settings {get {return _settings;} }
		public LanraZoTypeConfig DefaultType {get {return _defaultType;} }
		public IList ModuleList {get {return _moduleList;} }
		#endregion

		// Returns the site configuration from the file, loading it into the cache if it's not already in cache.
		public static LanraZoSiteConfig GetLanraZoSiteConfig(string siteConfigFilename)
		{
			// The key is the path exactly as passed, so two spellings of the same file get
			// separate cache entries and separate loads.
			string cacheKey = siteConfigFilename;

			LanraZoSiteConfig siteConfig = (LanraZoSiteConfig)HttpContext.Current.Cache[cacheKey];
			if (siteConfig == null)
			{
				siteConfig = new LanraZoSiteConfig();
				siteConfig.LoadSiteConfig(siteConfigFilename);
				// MapPath gives the physical file that CacheDependency watches. TimeSpan.Zero
				// means no sliding expiration, so the entry lasts until the file changes or the
				// cache evicts it.
				HttpContext.Current.Cache.Add(cacheKey, siteConfig, new CacheDependency(HttpContext.Current.Server.MapPath(siteConfigFilename)), Cache.NoAbsoluteExpiration, TimeSpan.Zero, CacheItemPriority.Default, null);
			}

			return siteConfig;
		}
		
		private void LoadSiteConfig(string siteConfigFilename)
		{
			XmlDocument doc = new XmlDocument();
			// With a null resolver, the parser does not fetch external DTDs or entities referenced
			// by the file.
			doc.XmlResolver = null;
			doc.Load(HttpContext.Current.Server.MapPath(siteConfigFilename));

			XmlNode siteNode = doc.DocumentElement;

			// siteid, sitename and sitetitle have no fallback, so a missing one throws
			// NullReferenceException.
			_siteID = Convert.ToInt32(siteNode.Attributes["siteid"].Value);
			_siteName = siteNode.Attributes["sitename"].Value;
			_siteTitle = siteNode.Attributes["sitetitle"].Value;
			_settings = new NameValueCollection();
			_moduleList = new ArrayList();

			foreach (XmlElement childNode in siteNode.SelectNodes("*"))
			{
				// NameValueCollection.Add appends rather than replaces. Two settings with key k
				// and values a and b make GetSetting("k") return "a,b".
				if (childNode.Name == "setting")
					_settings.Add(childNode.Attributes["key"].Value, childNode.Attributes["value"].Value);

				else if (childNode.Name == "default")
					_defaultType = new LanraZoTypeConfig(childNode);

				else if (childNode.Name == "module")
					_moduleList.Add(new LanraZoModuleConfig(childNode));
			}
		}

		public LanraZoModuleConfig GetLanraZoModuleConfig(int moduleID)
		{
			foreach (LanraZoModuleConfig moduleConfig in _moduleList)
				if (moduleConfig.ModuleID == moduleID)
					return moduleConfig;

			throw new ApplicationException("Module not found. (ModuleID = " + moduleID + ")");
		}

		public int GetModuleID(string moduleName)
		{
			foreach (LanraZoModuleConfig moduleConfig in _moduleList)
				if (moduleConfig.ModuleName == moduleName)
					return moduleConfig.ModuleID;

			throw new ApplicationException("Module not found. (ModuleName = " + moduleName + ")");
		}

		/// <summary>
		/// Only the first module with a matching name is searched. If its types lack the name, this
		/// throws "Type not found" even when a later module with the same name has it.
		/// </summary>
		public int GetTypeID(string moduleName, string typeName)
		{
			foreach (LanraZoModuleConfig moduleConfig in _moduleList)
				if (moduleConfig.ModuleName == moduleName)
				{
					foreach (LanraZoTypeConfig typeConfig in moduleConfig.Types)
						if (typeConfig.TypeName == typeName)
							return typeConfig.TypeID;

					throw new ApplicationException("Type not found. (ModuleName = " + moduleName + ", TypeName = " + typeName + ")");
				}

			throw new ApplicationException("Module not found. (ModuleName = " + moduleName + ")");
		}

		public int GetGroupID(string moduleName, string groupName)
		{
			foreach (LanraZoModuleConfig moduleConfig in _moduleList)
				if (moduleConfig.ModuleName == moduleName)
				{
					foreach (LanraZoGroup group in moduleConfig.Groups)
						if (group.GroupName == groupName)
							return group.GroupID;

					throw new ApplicationException("Group not found. (ModuleName = " + moduleName + ", GroupName = " + groupName + ")");
				}

			throw new ApplicationException("Module not found. (ModuleName = " + moduleName + ")");
		}

		/// <summary>
		/// Returns null when the key is absent.
		/// </summary>
		public string GetSetting(string key)
		{
			return _settings[key];
		}

		public bool HasSetting(string key)
		{
			// A setting whose value is the empty string counts as absent here, yet GetSetting
			// still returns "".
			string value = _settings[key];

			return (value != null && value != string.Empty);
		}
	}
}
