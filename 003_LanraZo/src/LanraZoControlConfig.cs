using System;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Specialized;

namespace LanraZo {
    /// <summary>
    /// As each control is loaded, this is a single bit of configuration.  It is stored in the site config file.
    /// This contains information about which control name is assigned to which file (both .ascx and .css files)
    /// as well as any control specific settings which this control will be passed when it renders.
    /// </summary>
    public class LanraZoControlConfig : IEnumerable {

        #region Properties

        private string _controlName;
        private string _controlFile;
        private string _cssFile;			
        private string _javascriptFile;			
        private string _javascriptOnLoad;			
        private MediaType _media;
        private NameValueCollection _settings;

        /// <summary>
        /// Get the name of the control
        /// </summary>
        public string ControlName {
            get { return _controlName; }
        }

        /// <summary>
        /// Get the ascx file for this control.
        /// </summary>
        public string ControlFile {
            get { return _controlFile; }
            set { _controlFile = value; }
        }

        /// <summary>
        /// Get the css file for this item.
        /// </summary>
        public string CssFile {
            get { return _cssFile; }
        }


        /// <summary>
        /// Get the javascript file for this item.
        /// </summary>
        public string JavaScriptFile {
            get { return _javascriptFile; }
        }

        /// <summary>
		/// Get the javascript onload string for this item.
        /// </summary>
        public string JavascriptOnLoad {
            get { return _javascriptOnLoad; }
        }

        /// <summary>
        /// What type of media this is associated with.
        /// </summary>
        public MediaType Media {
            get { return _media; }
        }

        /// <summary>
        /// Get the specialized information for this control (custom dependencies, etc.)
        /// </summary>
        public NameValueCollection Settings {
            get { return _settings; }
        }
        #endregion
		
        #region Constructors	
 

        /// <summary>
        /// This constructor takes an XmlElement and reads all of the attributes and configures
        /// this control using the XmlElement as a template.
        /// </summary>
        /// <param name="controlConfigNode">The XmlElement we are to build a LanraZoControlConfig object for</param>
        public LanraZoControlConfig(XmlElement controlConfigNode) : this(
            controlConfigNode.Attributes["controlname"].Value,
            controlConfigNode.Attributes["controlfile"].Value,
            (controlConfigNode.Attributes["cssfile"] != null) ?  controlConfigNode.Attributes["cssfile"].Value : string.Empty,
            (controlConfigNode.Attributes["javascriptfile"] != null) ? controlConfigNode.Attributes["javascriptfile"].Value : string.Empty,
            (controlConfigNode.Attributes["javascriptonload"] != null) ? controlConfigNode.Attributes["javascriptonload"].Value : string.Empty,
            (controlConfigNode.Attributes["media"] != null) ? Utility.GetMediaType(controlConfigNode.Attributes["media"].Value) : MediaType.All
            ) {
            foreach (XmlElement settingConfigNode in controlConfigNode.SelectNodes("*")) 
            	if (settingConfigNode.Name == "setting")
            		if (settingConfigNode.Attributes["value"] != null)
     	       			_settings.Add(settingConfigNode.Attributes["key"].Value, settingConfigNode.Attributes["value"].Value);
 	       			else
   	    				_settings.Add(settingConfigNode.Attributes["key"].Value, Regex.Replace(settingConfigNode.InnerXml, " xmlns=\"[^\"]+\"", ""));
		}

		/// <summary>
		/// Builds the object from all of its config options - should be internal only since all controls
		/// get loaded from the config file.
		/// </summary>
		/// <param name="controlName">The control's name (used by pages to say which control they want to load)</param>
		/// <param name="controlFile">The control's .ascx file</param>
		/// <param name="cssFile">The control's css file (if any)</param>
		/// <param name="javascriptFile">The control's javascript file (if any)</param>
		/// <param name="javascriptOnLoad">The control's javascript onload string (if any)</param>
		/// <param name="media">What types of media this control applies to (items, pages or both)</param>
		public LanraZoControlConfig(string controlName, string controlFile, string cssFile, 
            string javascriptFile, string javascriptOnLoad, MediaType media) {
			_controlName = controlName;
			_controlFile = controlFile;
			_cssFile = cssFile;
			_javascriptFile = javascriptFile;
			_javascriptOnLoad = javascriptOnLoad;
			_media = media;
			_settings = new NameValueCollection();
		}
		#endregion

		#region Methods
		/// <summary>
		/// This method is useful for checking if a specific setting is there and should check
		/// to make sure that there is no *real* setting there (for settings which can have a blank
		/// value).
		/// </summary>
		/// <param name="key">The name of the setting to see if it exists</param>
		/// <returns>Whether that setting exists (not just the key, but the value must not be string.Empty)</returns>
		public bool HasSetting(string key) {
            string setting = _settings[key];
			return (setting != null && setting != string.Empty);
		}

		/// <summary>
		/// This method returns the value of the setting.
		/// </summary>
		/// <param name="key">The name of the setting to see if it exists</param>
		/// <returns>The value of the specific setting</returns>
        public string GetSetting(string key) {
            return _settings[key];
        }

        /// <summary>
        /// This method returns an IEnumerator which outputs all of the keys of the name value collection
        /// </summary>
        /// <returns>An IEnumerator with all of the settings keys</returns>
        public IEnumerator GetEnumerator() {
            return _settings.AllKeys.GetEnumerator();
        }

        /// <summary>
        /// This indexer allows you to access the value of a configured setting from the LanraZoControlConfig object.
        /// </summary>
        /// <param name="key">The key of the setting you are looking for the value of</param>
        /// <returns>The value associated with the key (or null if the key didn't exist)</returns>
        public string this[string key] {
            get { return _settings[key]; }
        }
        #endregion
	}
}
