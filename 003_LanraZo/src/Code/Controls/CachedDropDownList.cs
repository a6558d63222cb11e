using System;
using System.Collections;
using System.Data;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Code.Controls {

    /// <summary>
    /// This custom control extends the ReadOnlyDropDownList control.  Like its base class, this 
    /// control has two render types: read-only and editable.   In addition, however, this control can 
    /// have its list of items cached to make data binding a more efficient process.
    /// </summary>
    public class CachedDropDownList : ReadOnlyDropDownList {

        private TimeSpan INVALID_CACHE_TIME = TimeSpan.MinValue;
        private TimeSpan _cacheTime;
        private string _cacheKey;
        private string _blankOptionText;
        private bool _includeBlankOption;

        public CachedDropDownList() {
            CacheKey = string.Empty;
            BlankOptionText = string.Empty;
            IncludeBlankOption = true;
            ReadOnly = false;
            _cacheTime = INVALID_CACHE_TIME;
        }

        /// <summary>
        /// A TimeSpan property on the time duration of when the cached list expires
        /// </summary>
        public TimeSpan CacheTime {
            get { return _cacheTime; }
            set {
                if(value.TotalMilliseconds <= 0)
                    throw new ApplicationException("The CacheTime for the control " + this.ID + " must be greater than 0 milliseconds");
                _cacheTime = value;
            }
        }

        /// <summary>
        /// The key that is used to reference the cached item list
        /// </summary>
        public string CacheKey {
            get { return _cacheKey; }
            set { _cacheKey = value; }
        }

        /// <summary>
        /// The text that is displayed for the first item in the list which also 
        /// has its value attribute set to an empty string
        /// </summary>
        public string BlankOptionText {
            get { return _blankOptionText; }
            set { _blankOptionText = value; }
        }

        /// <summary>
        /// Indicates whether or not the first item in the list should be an empty 
        /// item or not
        /// </summary>
        public bool IncludeBlankOption {
            get { return _includeBlankOption; }
            set { _includeBlankOption = value; }
        }

        /// <summary>
        /// This method builds the list of options either by either getting the items 
        /// out of the cache or by querying the database for data from which the 
        /// list will be populated.
        /// </summary>
        public void Initialize(IDbCommand command) {
            if(CacheKey == string.Empty)
                throw new ApplicationException("The drop down list " + this.ID + " is not associated with a CacheKey");
            if(DataTextField == string.Empty)
                throw new ApplicationException("The drop down list " + this.ID + " needs to have its DataTextField set.");
            if(DataValueField == string.Empty)
                throw new ApplicationException("The drop down list " + this.ID + " needs to have its DataValueField set.");
            if(CacheTime == INVALID_CACHE_TIME)
                throw new ApplicationException("The drop down list " + this.ID + " needs to have its CacheTime property set.");

            Cache appCache = base.Page.Cache;
            IList optionItems = null;

            optionItems = (IList)appCache[CacheKey];
            if(optionItems == null) {
                IDataReader reader = null;
                bool wasConnectionClosed = command.Connection.State == ConnectionState.Closed;
                try {
                    if(wasConnectionClosed)
                        command.Connection.Open();
                    reader = command.ExecuteReader(CommandBehavior.SingleResult);
                    optionItems = new ArrayList();
                    while(reader.Read())
                        optionItems.Add(new ListItem(Convert.ToString(reader[DataTextField]), Convert.ToString(reader[DataValueField])));
                    appCache.Add(CacheKey, optionItems, null, DateTime.Now.Add(CacheTime), TimeSpan.Zero, CacheItemPriority.Normal, null);
                } finally {
                    if(reader != null)
                        reader.Close();
                    if(wasConnectionClosed)
                        command.Connection.Close();
                }
            }

            //if we were able to create a list of options, or are able
            //to retrieve some list of options from the cache, go through
            //the items adding each from the cache and potentially including 
            //the BlankOption if the IncludeBlankOption property is true

            if(IncludeBlankOption)
                Items.Add(new ListItem(BlankOptionText, String.Empty));

            foreach(ListItem item in optionItems) 
                Items.Add(new ListItem(item.Text, item.Value));

            string formValue = Page.Request.Form[UniqueID];
            if(formValue != null)
                SelectedIndex = Items.IndexOf(Items.FindByValue(formValue));
            else
                SelectedIndex = -1;
        }

    }

}
