/*
 * Describes one page type: titles, stylesheet and script names, an inheritance flag, and, for each
 * of seven page regions, a list of control settings plus an is-empty flag. The XML constructor
 * reads attributes with fallbacks and hands them to the value constructor, which creates the empty
 * lists and clears the flags. Only after that does the body walk the region elements and fill the
 * lists through LoadControlList. Modules and sites also use this class for their default element,
 * which may carry no typeid.
 */
using System;
using System.Collections;
using System.Xml;

namespace LanraZo
{
	public class LanraZoTypeConfig
	{
		private int _typeID;
		private string _typeName;
		private string _siteTitle;
		private string _pageTitle;
		private string _cssFile;
		private string _javascriptFile;
		private string _javascriptOnLoad;
		/// <summary>
		/// This value comes from the blockinheritance attribute, and the class only stores it.
		/// </summary>
		private bool _blockInheritance;

		/// <summary>
		/// There is one list per region, holding controls in document order. Each list is created
		/// empty in the value constructor and is only added to afterwards.
		/// </summary>
		IList _topLeftControlList;
		IList _topRightControlList;
		IList _mainLeftControlList;
		IList _mainMiddleControlList;
		IList _mainRightControlList;
		IList _bottomLeftControlList;
		IList _bottomRightControlList;

		/// <summary>
		/// These flags come from each region's isempty attribute and are set independently of
		/// whether the list holds controls.
		/// </summary>
		bool _isTopLeftContainerEmpty;
		bool _isTopRightContainerEmpty;
		bool _isMainLeftContainerEmpty;
		bool _isMainMiddleContainerEmpty;
		bool _isMainRightContainerEmpty;
		bool _isBottomLeftContainerEmpty;
		bool _isBottomRightContainerEmpty;

		/// <summary>
		/// Every list is allocated here, so an object built directly with this constructor has
		/// seven empty regions and all flags false.
		/// </summary>
		public LanraZoTypeConfig(int typeID, string typeName, string siteTitle, string pageTitle, string cssFile, string javascriptFile, string javascriptOnLoad, bool blockInheritance)
		{
			_typeID = typeID;
			_typeName = typeName;
			_siteTitle = siteTitle;
			_pageTitle = pageTitle;
			_cssFile = cssFile;
			_javascriptFile = javascriptFile;
			_javascriptOnLoad = javascriptOnLoad;
			_blockInheritance = blockInheritance;

			_topLeftControlList = new ArrayList();
			_topRightControlList = new ArrayList();
			_mainLeftControlList = new ArrayList();
			_mainMiddleControlList = new ArrayList();
			_mainRightControlList = new ArrayList();
			_bottomLeftControlList = new ArrayList();
			_bottomRightControlList = new ArrayList();

			_isTopLeftContainerEmpty = false;
			_isTopRightContainerEmpty = false;
			_isMainLeftContainerEmpty = false;
			_isMainMiddleContainerEmpty = false;
			_isMainRightContainerEmpty = false;
			_isBottomLeftContainerEmpty = false;
			_isBottomRightContainerEmpty = false;
		}

		/// <summary>
		/// Chaining to the value constructor makes sure the lists exist before the body adds to
		/// them. A missing typeid becomes int.MinValue and missing strings become "".
		/// blockinheritance is false when the attribute is absent. Convert.ToBoolean accepts only
		/// true or false in any letter case, so a value of "1" throws FormatException.
		/// </summary>
		public LanraZoTypeConfig(XmlElement typeNode) : this((typeNode.Attributes["typeid"] == null ? int.MinValue : Convert.ToInt32(typeNode.Attributes["typeid"].Value)),
															(typeNode.Attributes["typename"] == null ? string.Empty : typeNode.Attributes["typename"].Value),
															(typeNode.Attributes["sitetitle"] == null ? string.Empty : typeNode.Attributes["sitetitle"].Value),
															(typeNode.Attributes["pagetitle"] == null ? string.Empty : typeNode.Attributes["pagetitle"].Value),
															(typeNode.Attributes["cssfile"] == null ? string.Empty : typeNode.Attributes["cssfile"].Value),
															(typeNode.Attributes["javascriptfile"] == null ? string.Empty : typeNode.Attributes["javascriptfile"].Value),
															(typeNode.Attributes["javascriptonload"] == null ? string.Empty : typeNode.Attributes["javascriptonload"].Value),
															(typeNode.Attributes["blockinheritance"] != null && Convert.ToBoolean(typeNode.Attributes["blockinheritance"].Value)))
		{
			// Unlike the site and module parsers, any child name outside the seven regions throws
			// ApplicationException. A region that appears twice appends to the same list, and its
			// later isempty value replaces the earlier one.
			foreach (XmlElement containerNode in typeNode.SelectNodes("*"))
			{
				if (containerNode.Name == "topleft")
					LoadControlList(_topLeftControlList, containerNode, ref _isTopLeftContainerEmpty);

				else if (containerNode.Name == "topright")
					LoadControlList(_topRightControlList, containerNode, ref _isTopRightContainerEmpty);

				else if (containerNode.Name == "mainleft")
					LoadControlList(_mainLeftControlList, containerNode, ref _isMainLeftContainerEmpty);

				else if (containerNode.Name == "mainmiddle")
					LoadControlList(_mainMiddleControlList, containerNode, ref _isMainMiddleContainerEmpty);

				else if (containerNode.Name == "mainright")
					LoadControlList(_mainRightControlList, containerNode, ref _isMainRightContainerEmpty);

				else if (containerNode.Name == "bottomleft")
					LoadControlList(_bottomLeftControlList, containerNode, ref _isBottomLeftContainerEmpty);

				else if (containerNode.Name == "bottomright")
					LoadControlList(_bottomRightControlList, containerNode, ref _isBottomRightContainerEmpty);

				else
					throw new ApplicationException("Invalid control container. (" + containerNode.Name + ")");
			}
		}

		/// <summary>
		/// Adds a LanraZoControlConfig for each control child, ignores other children, then sets
		/// the flag.
		/// </summary>
		private void LoadControlList(IList controlList, XmlElement containerNode, ref bool isContainerEmpty)
		{
			foreach (XmlElement controlNode in containerNode.SelectNodes("*"))
			{
				if (controlNode.Name == "control")
					controlList.Add(new LanraZoControlConfig(controlNode));
			}

			// Because of ToLower, "True" and "TRUE" both count as true. A missing attribute, or
			// text such as "yes", gives false.
			isContainerEmpty = (containerNode.Attributes["isempty"] != null && containerNode.Attributes["isempty"].Value.ToLower() == "true");
		}

		public int TypeID {get {return _typeID;} }
		public string TypeName {get {return _typeName;} }
		public string SiteTitle {get {return _siteTitle;} }
		public string PageTitle {get {return _pageTitle;} }
		public string CssFile {get {return _cssFile;} }
		public string JavascriptFile {get {return _javascriptFile;} }
		public string JavascriptOnLoad {get {return _javascriptOnLoad;} }

		public IList TopLeftControlList {get {return _topLeftControlList;} }
		public IList TopRightControlList {get {return _topRightControlList;} }
		public IList MainLeftControlList {get {return _mainLeftControlList;} }
		public IList MainMiddleControlList {get {return _mainMiddleControlList;} }
		public IList MainRightControlList {get {return _mainRightControlList;} }
		public IList BottomLeftControlList {get {return _bottomLeftControlList;} }
		public IList BottomRightControlList {get {return _bottomRightControlList;} }

		public bool IsTopLeftContainerEmpty {get {return _isTopLeftContainerEmpty;} }
		public bool IsTopRightContainerEmpty {get {return _isTopRightContainerEmpty;} }
		public bool IsMainLeftContainerEmpty {get {return _isMainLeftContainerEmpty;} }
		public bool IsMainMiddleContainerEmpty {get {return _isMainMiddleContainerEmpty;} }
		public bool IsMainRightContainerEmpty {get {return _isMainRightContainerEmpty;} }
		public bool IsBottomLeftContainerEmpty {get {return _isBottomLeftContainerEmpty;} }
		public bool IsBottomRightContainerEmpty {get {return _isBottomRightContainerEmpty;} }

		public bool BlockInheritance {get {return _blockInheritance;} }
	}
}
