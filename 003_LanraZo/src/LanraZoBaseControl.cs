using System;
using System.Web.UI;
using System.Web.Caching;
using System.IO;
using System.Configuration;

namespace LanraZo {
	/// <summary>
	/// This user control base class is for building our own basic user controls - it simplifies
	/// accessing the page, item and user objects.
	/// </summary>
	public class LanraZoBaseUserControl : UserControl {	
		#region Properties

		private LanraZoPage _lanraZoPage;
        private LanraZoControlConfig _controlConfig;
        private Control _parentControl;
        private bool _shouldRender;

        /// <summary>
        /// The page object associated w/ this control.
        /// </summary>
        public LanraZoPage LanraZoPage {
            get { return _lanraZoPage; }
            set { _lanraZoPage = value; }
        }

        public LanraZoControlConfig LanraZoControlConfig {
            get { return _controlConfig; }
            set { _controlConfig = value; }
        }

        /// <summary>
        /// This is the parent control (not necessarily the direct descendant of this page)
        /// </summary>
        public System.Web.UI.Control ParentControl {
            get { return _parentControl; }
            set { _parentControl = value; }
        }

        public bool ShouldRender {
            get { return _shouldRender; }
        }

		/// <summary>
		/// Get the object representing the item associated w/ this page.  This will under most
		/// circumstances be the object represented by the URL.  
		/// </summary>
		public LanraZoItem LanraZoItem {
			get { return LanraZoPage.LanraZoItem; }
		}

		/// <summary>
		/// Get the currently logged in user.  If there is none, you will recieve a default
		/// user object.
		/// </summary>
		public LanraZoUser LanraZoUser {
			get { return LanraZoPage.LanraZoUser; }
		}

        /// <summary>
        /// Get the object that contains all of the configuration for this site
        /// </summary>
        public LanraZoSiteConfig LanraZoSiteConfig {
            get { return LanraZoPage.LanraZoSiteConfig; }
        }

        /// <summary>
        /// Get the currently open database connection for this user/page 
        /// </summary>
        public System.Data.SqlClient.SqlConnection DatabaseConnection {
            get { return LanraZoPage.DatabaseConnection; }
        }

        #endregion
		
        #region Constructors
        
		public LanraZoBaseUserControl() {
            _lanraZoPage = null;
            _controlConfig = null;
            _parentControl = null;
            _shouldRender = true;
		}
		#endregion

        #region Methods

        /// <summary>
        /// This method hides the control and displays nothing in its place
        /// </summary>
        public virtual void HideControl() {
            Visible = false;
            _shouldRender = false;
        }

        #endregion
	}

    /// <summary>
    /// This user control base class is for building our own basic user controls which can be
    /// cached - this assumes that we don't query the database after the html has already been
    /// cached (so item, page and user objects must be user-independent)
    /// </summary>
    public abstract class LanraZoBaseCachedUserControl : LanraZoBaseUserControl, ICacheable {

        #region Properties  (4)

        private bool _shouldRender;
        private string _cachedHtml;

        public abstract string CacheKey { get; }

        #endregion

        #region Constructors  (1)

        public LanraZoBaseCachedUserControl() : base() {
            _shouldRender = true;
            _cachedHtml = string.Empty;
        }

        #endregion

        #region Methods  (5)

        /// <summary>
        /// This method sets whether we should render the control
        /// </summary>
        /// <param name="e">The EventArgs for the method</param>
        protected override void OnPreRender(System.EventArgs e) {
            base.OnPreRender(e);
            _shouldRender = Visible;
        }

        /// <summary>
        /// This method checks to see if the control needs to do anything or has
        /// already been cached and doesn't have to render at all.
        /// </summary>
        /// <param name="writer">The HtmlTextWriter to write the rendered control to</param>
        protected override void Render(System.Web.UI.HtmlTextWriter writer) {
            if (ShouldCache) {
                _cachedHtml = Cache[CacheKey] as string;
                if (_cachedHtml == null) {
                    if (_shouldRender) {
                        StringWriter stringWriter = new StringWriter();
                        HtmlTextWriter htmlwriter = new HtmlTextWriter( stringWriter );
                        base.Render(htmlwriter); 
                        _cachedHtml = stringWriter.ToString(); 
                    } else
                        _cachedHtml = string.Empty;

                    AddToCache();
                }
                writer.Write( _cachedHtml );
            } else
                base.Render(writer);
        }

        /// <summary>
        /// This method hides the control, removes its contents from the cache and does not
        /// display anything in its place. It will also add a string.Empty to the cache so 
        /// that we don't have to make another database call
        /// </summary>
        public override void HideControl() {
            if (ShouldCache) {
                _cachedHtml = string.Empty;
                AddToCache();
            }

            base.HideControl();
        }

        /// <summary>
        /// This method hides the control and does not display anything in its place.  This
        /// does not add anything to be cached
        /// </summary>
        public void HideControlWithoutCaching() {
            base.HideControl();
        }

        #endregion

        #region Implementation of ICacheable  (6)

        /// <summary>
        /// This property and its getter tells us whether we should bother caching the contents
        /// of this control at all.  If the value is true we should cache the result of the control
        /// serving this then expect that the ICacheable methods have already been implemented
        /// correctly.
        /// </summary>
        public virtual bool ShouldCache {
            get { return true; }
        }

        /// <summary>
        /// This property and its getter tells us whether the results of executing this control have
        /// already been cached.
        /// </summary>
        public bool IsCached {
            get { return (Cache[CacheKey] != null); }
        }

        /// <summary>
        /// This method checks to see if the control has cached an empty string.  This will be true for both
        /// controls which have been hidden or controls which the specific instance chose not to render.
        /// </summary>
        public bool IsCacheEmpty {
            get { return !IsCached || (string)Cache[CacheKey] == string.Empty; }
        }
 
        /// <summary>
        /// This property and its getter tells us how long to keep it cached for
        /// </summary>
        public virtual TimeSpan CacheTime {
            get { return TimeSpan.Parse(ConfigurationSettings.AppSettings["CacheTimeSpan"]); }
        }
 
        /// <summary>
        /// This method adds the results of the query to the cache using the specified cache key and cache duration.
        /// A custom CacheKey class should be used wrap up all of the information for building cache keys even if the
        /// specific implementation uses all of the user, page and item objects.
        /// </summary>
        public void AddToCache() {
            Cache.Add(
                CacheKey,                       // the cache key 
                _cachedHtml,                    // The object to put in the cache
                null,                           // no file dependency
                DateTime.Now.Add(CacheTime),    // the amount of time to cache the file
                TimeSpan.Zero,                  // no timeout from last access time
                CacheItemPriority.Normal,       // Default cache priority
                null);                          // no callback function
        }
        #endregion
    }
}
