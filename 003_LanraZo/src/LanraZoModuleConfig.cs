/*
 * Builds one module's settings from its XML element: moduleid and modulename are required, the
 * title, stylesheet and script attributes fall back to empty strings, and group, default and type
 * children fill the lists. The four lookups each scan a list by ID or name and throw
 * ApplicationException when nothing matches.
 */
using System;
using System.Collections;
using System.Web;
using System.Xml;

namespace LanraZo
{
	public class LanraZoModuleConfig
	{
		private int _moduleID;
		private string _moduleName;
		private string _siteTitle;
		private string _pageTitle;
		private string _cssFile;
		private string _javascriptFile;
		private string _javascriptOnLoad;

		private IList _groupList;
		private LanraZoTypeConfig _defaultType;
		private IList _typeList;


		public LanraZoModuleConfig(XmlElement moduleNode)
		{
			// There is no fallback for moduleid or modulename. A missing attribute throws
			// NullReferenceException, and a non-numeric moduleid makes Convert.ToInt32 throw
			// FormatException.
			_moduleID = Convert.ToInt32(moduleNode.Attributes["moduleid"].Value);
			_moduleName = moduleNode.Attributes["modulename"].Value;
			_siteTitle = (moduleNode.Attributes["sitetitle"] == null ? String.Empty : moduleNode.Attributes["sitetitle"].Value);
			_pageTitle = (moduleNode.Attributes["pagetitle"] == null ? String.Empty : moduleNode.Attributes["pagetitle"].Value);
			_cssFile = (moduleNode.Attributes["cssfile"] == null ? String.Empty : moduleNode.Attributes["cssfile"].Value);
			_javascriptFile = (moduleNode.Attributes["javascriptfile"] == null ? String.Empty : moduleNode.Attributes["javascriptfile"].Value);
			_javascriptOnLoad = (moduleNode.Attributes["javascriptonload"] == null ? String.Empty : moduleNode.Attributes["javascriptonload"].Value);

			_groupList = new ArrayList();
			// This stays null unless a default child appears. If there are several default
			// children, the last one wins.
			_defaultType = null;
			_typeList = new ArrayList();

			// SelectNodes("*") returns only child elements, in document order, so list order
			// follows the XML. Elements with other names are skipped silently.
			foreach (XmlElement childNode in moduleNode.SelectNodes("*"))
			{
				if (childNode.Name == "group")
					_groupList.Add(new LanraZoGroup(Convert.ToInt32(childNode.Attributes["groupid"].Value), childNode.Attributes["groupname"].Value));

				else if (childNode.Name == "default")
					_defaultType = new LanraZoTypeConfig(childNode);

				else if (childNode.Name == "type")
					_typeList.Add(new LanraZoTypeConfig(childNode));
			}
		}

		public int ModuleID {get {return _moduleID;} }
		public string ModuleName {get {return _moduleName;} }
		public string SiteTitle {get {return _siteTitle;} }
		public string PageTitle {get {return _pageTitle;} }
		public string CssFile {get {return _cssFile;} }
		public string JavascriptFile {get {return _javascriptFile;} }
		public string JavascriptOnLoad {get {return _javascriptOnLoad;} }

		public IList Groups {get {return _groupList;} }
		public LanraZoTypeConfig DefaultType {get {return _defaultType;} }
		public IList Types {get {return _typeList;} }

		public LanraZoGroup GetLanraZoGroup(int groupID)
		{
			// The first match is returned, so a later group with a duplicate ID can't be reached
			// here.
			foreach (LanraZoGroup group in _groupList)
				if (group.GroupID == groupID)
					return group;

			throw new ApplicationException("Group not found. (ModuleID = " + _moduleID + ", GroupID = " + groupID + ")");
		}

		/// <summary>
		/// The string == comparison is case-sensitive, so "Main" does not match "main".
		/// </summary>
		public int GetGroupID(string groupName)
		{
			foreach (LanraZoGroup group in _groupList)
				if (group.GroupName == groupName)
					return group.GroupID;

			throw new ApplicationException("Group not found. (ModuleID = " + _moduleID + ", GroupName = " + groupName + ")");
		}

		/// <summary>
		/// Types parsed without a typeid carry int.MinValue, so only that value finds them here.
		/// </summary>
		public LanraZoTypeConfig GetLanraZoTypeConfig(int typeID)
		{
			foreach (LanraZoTypeConfig typeConfig in _typeList)
				if (typeConfig.TypeID == typeID)
					return typeConfig;

			throw new ApplicationException("Type not found. (ModuleID = " + _moduleID + ", TypeID = " + typeID + ")");
		}

		public int GetTypeID(string typeName)
		{
			foreach (LanraZoTypeConfig typeConfig in _typeList)
				if (typeConfig.TypeName == typeName)
					return typeConfig.TypeID;

			throw new ApplicationException("Type not found. (ModuleID = " + _moduleID + ", TypeName = " + typeName + ")");
		}
	}
}
