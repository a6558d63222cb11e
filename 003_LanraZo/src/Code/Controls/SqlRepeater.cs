using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using System.Text;
using System.IO;
using System.Web.Caching;

namespace LanraZo.Code.Controls {

    /// <summary>
    /// Defines the different types of caching that can be done by the SqlRepeater control
    /// </summary>
	public enum SqlRepeaterCacheType {
        None,
        QueryResults,
        HTML
    }

	/// <summary>
	/// This class allows you to specify SQL quer(ies) and have them passed into a Repeater Control.
	/// </summary>
	public class SqlRepeater : Repeater {

		#region Properties  (16)

		private string _sqlQuery;
		private IDbCommand _command;
		private string _noItemsPlaceHolder;
		private bool _useStoredProcedure;
		private SqlRepeaterCacheType _cacheType;
		private TimeSpan _cacheTime;

        private string _htmlToRender;
        private bool _wasHTMLRetrievedFromTheCache;
		private string _customCacheKeyPortion;
		
		private TimeSpan INVALID_CACHE_TIME = TimeSpan.MinValue;

		private bool _renderRepeater;
		private bool _wasRepeaterBound;

		public string CustomCacheKeyPortion {
			get { return _customCacheKeyPortion; }
			set { _customCacheKeyPortion = value; }
		}

		public SqlRepeaterCacheType CacheType {
			get { return _cacheType; }
			set { _cacheType = value; }
		}

		public TimeSpan CacheTime {
			get { return _cacheTime; }
			set {
                if (value.TotalMilliseconds <= 0)
                    throw new ApplicationException("The CacheTime property for the SqlRepeater " + ID + " must be greater than 0 milliseconds");
				_cacheTime = value;
			}
		}
		

		public IDbCommand Command {
			get { return _command; }
			set { _command = value; }
		}

		public string SqlQuery {
			get { return _sqlQuery; }
			set { _sqlQuery = value; }
		}

		public string NoItemsPlaceHolder {
			get { return _noItemsPlaceHolder; }
			set { _noItemsPlaceHolder = value; }
		}

		public bool UseStoredProcedure {
			get { return _useStoredProcedure; }
			set { _useStoredProcedure = value; }
		}

		#endregion

        #region Constructors  (1)

        /// <summary>
        /// Initializes the various properties of the SqlRepeater
        /// </summary>
		public SqlRepeater() : base() {
			SqlQuery = string.Empty;
			Command = null;
			NoItemsPlaceHolder = string.Empty;
			UseStoredProcedure = false;
			CacheType = SqlRepeaterCacheType.None;
			_cacheTime = INVALID_CACHE_TIME;
			_htmlToRender = string.Empty;
			_wasHTMLRetrievedFromTheCache = false;
			_wasRepeaterBound = false;
			CustomCacheKeyPortion = string.Empty;
		}

		#endregion

		#region Methods  (10)

		/// <summary>
		/// Adds a parameter onto the SqlRepeater's Command Property.  This will throw an exception
        /// if you attempt to add a parameter before the SqlRepeater's Command property is set.
		/// </summary>
		/// <param name="parameterName">The name of the parameter to look for in the stored procedure</param>
		/// <param name="type">The type of the parameter</param>
		/// <param name="parameterValue">The value to assign to the parameter (in most cases will choose this value from the Request object)</param>
        /// <param name="size">The size of the parameter as defined in the SP</param>
		public void AddParameter(string parameterName, DbType type, object parameterValue, int size) {
            if (_command == null)
                throw new ApplicationException("You must set the SqlRepeater's Command Property before calling its AddParameter method");
            AddInputParameter(_command, parameterName, type, parameterValue, size);
		}

		/// <summary>
		/// Adds a parameter onto the SqlRepeater's Command Property.  This will throw an exception
		/// if you attempt to add a parameter before the SqlRepeater's Command property is set.
		/// </summary>
		/// <param name="parameterName">The name of the parameter to look for in the stored procedure</param>
		/// <param name="type">The type of the parameter</param>
		/// <param name="parameterValue">The value to assign to the parameter (in most cases will choose this value from the Request object)</param>
        public void AddParameter(string parameterName, DbType type, object parameterValue) {
            AddParameter(parameterName, type, parameterValue, 0);
        }

        /// <summary>
        /// A special version of the AddParameter method for strings which are assumed to be VarChar Parameters
        /// </summary>
        /// <param name="parameterName">The name of the parameter to map in the specified stored procedure</param>
        /// <param name="parameterValue">The parameter value</param>
        public void AddParameter(string parameterName, string parameterValue) {
            AddParameter(parameterName, DbType.AnsiString, parameterValue, parameterValue.Length);
        }

        /// <summary>
        /// Sends the user to the first row returned from the most recent query, if exactly one row was returned
        /// </summary>
        /// <param name="linkIndex">The index of the link to follow in the Repeater's Item Template</param>
        /// <exception cref="System.IndexOutOfRangeException">If the supplied link index is less than zero or larger than the number of links in the Repeater's Item Template</exception>
        public void RedirectToLinkForSingleRow(int linkIndex) { 
            if (Items.Count != 1) {
                return;
            }

            string itemText = ((DataBoundLiteralControl)(Items[0].Controls[0])).Text;
            MatchCollection matches = Regex.Matches(itemText, @"href=""([^>]*)""", RegexOptions.Compiled);
            if (linkIndex < 0 || linkIndex >= matches.Count)
                throw new IndexOutOfRangeException("The value linkIndex for the method GetLinkForSingleRow must be between 0 and " + (matches.Count - 1) + " the value passed in was " + linkIndex);

            if (!matches[linkIndex].Success)
                throw new ApplicationException("Unable to retrieve the url to jump to when the search results returned only a single row");

            Page.Response.Redirect(matches[linkIndex].Result("$1").Replace("&amp;", "&"));
        }

		/// <summary>
		/// Sends the user to the first row returned from the most recent query, if exactly one row was returned
		/// </summary>
        public void RedirectToLinkForSingleRow() {
            RedirectToLinkForSingleRow(0);
        }

        /// <summary>
        /// Sends the user to the first row returned from the most recent query
        /// </summary>
        /// <param name="linkIndex">The index of the link to follow in the Repeater's Item Template</param>
        /// <exception cref="System.ApplicationException">If no rows are visible in the Repeater</exception>
        /// <exception cref="System.IndexOutOfRangeException">If the supplied link index is less than zero or larger than the number of links in the Repeater's Item Template</exception>
        public void RedirectToFirstVisibleLink(int linkIndex) {
            RepeaterItem repeaterItemToNavigateTo = null;
            for (int i = 0; i < Items.Count; i++)
                if (Items[i].Visible) {
                    repeaterItemToNavigateTo = Items[i];
                    break;
                }

            if (repeaterItemToNavigateTo == null)
                throw new ApplicationException("No rows were visible when the method RedirectToFirstVisibleLink was called");

            string itemText = ((DataBoundLiteralControl)(repeaterItemToNavigateTo.Controls[0])).Text;
            MatchCollection matches = Regex.Matches(itemText, @"href=""([^>]*)""", RegexOptions.Compiled);
            if (linkIndex < 0 || linkIndex >= matches.Count)
                throw new IndexOutOfRangeException("The value linkIndex for the method RedirectToFirstVisibleLink must be between 0 and " + (matches.Count - 1) + " the value passed in was " + linkIndex);

            if (!matches[linkIndex].Success)
                throw new ApplicationException("Unable to retrieve the url to jump to when the search results returned only a single row");

            Page.Response.Redirect(matches[linkIndex].Result("$1").Replace("&amp;", "&"));
        }

		/// <summary>
		/// Sends the user to the first row returned from the most recent query
		/// </summary>
        /// <exception cref="System.ApplicationException">If no rows are visible in the Repeater</exception>
		public void RedirectToFirstVisibleLink() {
			RedirectToFirstVisibleLink(0);
		}

        /// <summary>
        /// Tells you how many rows of the Repeater are visible
        /// </summary>
        /// <returns>The number of rows from the returned set which are currently set to visible</returns>
        public int NumberOfVisibleRows() {
            int numVisibleRows = 0;
            for (int i = 0; i < Items.Count; i++)
                if ((Items[i].ItemType == ListItemType.Item || Items[i].ItemType == ListItemType.AlternatingItem) &&
                    Items[i].Visible) {
                    numVisibleRows++;
                }

            return numVisibleRows;
        }

        /// <summary>
        /// Executes the query passed in the SqlQuery property.  If a Command object has been set in the 
        /// Command property, it will execute the query through that command.   If the Command property
        /// is null, it will assume you want to retrieve the data directly from the database with no changes.
        /// In the event that neither CacheType is None it will either get the HTML for the entire result
        /// set from the cache, or get the query results from the cache and then execute the HTML templates
        /// against the cached query result.
        /// </summary>
        public override void DataBind() {
            _wasRepeaterBound = true; 

            if (Command == null) {
                base.DataBind();
            	SetVisibility();
                return;
            }

            if (SqlQuery.Trim() == string.Empty)
                throw new ApplicationException("You must set the SqlRepeater's SqlQuery Property before calling its DataBind method");

            if (CacheType != SqlRepeaterCacheType.None && CacheTime == INVALID_CACHE_TIME)
                throw new ApplicationException("You must set the CacheTime property of the SqlRepeater if the CacheType property isn't equal to SqlRepeaterCacheType.None");

            if (CacheType == SqlRepeaterCacheType.QueryResults) {
                string cacheKey = GetCacheKey();
                
                DataTable cachedTable = Page.Cache[cacheKey] as DataTable;
                if (cachedTable != null) {
                    DataSource = cachedTable;
                    base.DataBind();
                } else
                    BindRepeater();
            } else if (CacheType == SqlRepeaterCacheType.HTML) {
                string cacheKey = GetCacheKey();

                string cachedHTML = Page.Cache[cacheKey] as string;
                if (cachedHTML != null) {
                    _htmlToRender = cachedHTML;
                    _wasHTMLRetrievedFromTheCache = true;
                } else
                    BindRepeater();
            } else
                BindRepeater();

        	SetVisibility();
        }

		private void SetVisibility() {
			if (_wasHTMLRetrievedFromTheCache) {
				_renderRepeater = (_htmlToRender != string.Empty);
				if (NoItemsPlaceHolder != string.Empty && _htmlToRender == string.Empty)
					MakeNoItemPlaceHolderVisible(); 
			} else {
				_renderRepeater = (Items.Count != 0);
				if (NoItemsPlaceHolder != string.Empty && Items.Count == 0)
					MakeNoItemPlaceHolderVisible(); 
			}
		}

		private void MakeNoItemPlaceHolderVisible() {
			Control noItemsPlaceHolder = Page.FindControl(NoItemsPlaceHolder);
			if (noItemsPlaceHolder == null)
				throw new ApplicationException("The repeater " + ID + " has no items but it could not find the control " + NoItemsPlaceHolder + " to hide");
			noItemsPlaceHolder.Visible = true;
		}

        /// <summary>
        /// This private method does the actual work of binding to the database for
        /// ether a cached or uncached bind.
        /// </summary>
        private void BindRepeater() {
            IDataReader dr = null;
            bool wasConnectionClosed = Command.Connection.State == ConnectionState.Closed;
            try {
                Command.CommandText = SqlQuery;
                Command.CommandType = UseStoredProcedure ? CommandType.StoredProcedure : CommandType.Text;
                if (wasConnectionClosed)
                    Command.Connection.Open();

                dr = Command.ExecuteReader();
                DataSource = (CacheType == SqlRepeaterCacheType.QueryResults) ? (object)AddTableToCache(dr) : dr;
                base.DataBind();
            } finally {
                if (dr != null)
                    dr.Close();
                if (wasConnectionClosed)
                    Command.Connection.Close();
            }
        }

        /// <summary>
        /// This method adds the table from the IDataReader into the ASP.Net Cache
        /// </summary>
        /// <param name="reader">The IDataReader containing the query data</param>
        /// <returns>The DataTable which is returned containing the data from the reader</returns>
        private DataTable AddTableToCache(IDataReader reader) {
        	DataTable cachedTable = new DataTable();
        	for (int i = 0; i < reader.FieldCount; i++)
        		cachedTable.Columns.Add(new DataColumn(reader.GetName(i), reader.GetFieldType(i)));

        	while (reader.Read()) {
        		System.Data.DataRow row = cachedTable.NewRow();
        		for (int i = 0; i < reader.FieldCount; i++)
        			row[cachedTable.Columns[i]] = reader[i];
        		cachedTable.Rows.Add(row);
        	}
        	
        	reader.Close();
        	AddToCache(cachedTable);
        	return cachedTable;
        }

        /// <summary>
        /// This method adds an object to the ASP.Net cache
        /// </summary>
        /// <param name="objectToCache">THe object to cache</param>
        /// <exception cref="System.ApplicationException">If the CacheTime property has not been set</exception>
        private void AddToCache(object objectToCache) {
            if (CacheTime == INVALID_CACHE_TIME)
                throw new ApplicationException("The SqlRepeater " + ID + " needs to have its CacheTime property set before an item can be added to the cache.");

            Page.Cache.Add(
                GetCacheKey(),
                objectToCache,
                null,                                // no file dependency
                DateTime.Now.Add(CacheTime),         // the amount of time to cache the file
                TimeSpan.Zero,                       // no timeout from last access time
                CacheItemPriority.Normal,
                null);                               // no callback function
        }

        /// <summary>
        /// This method returns the cache key to use to retrieve the cached values for the query.
        /// This is comprised of a string containing all of the parameters and the SqlQuery to
        /// execute.
        /// </summary>
        /// <returns>The key which identifies this result set in the ASP.Net cache</returns>
        private string GetCacheKey() {
            StringBuilder cacheKey = new StringBuilder();
            if (CacheType == SqlRepeaterCacheType.HTML)
                cacheKey.Append(ID);
            cacheKey.Append(SqlQuery);
            if (Command != null) {
                foreach (IDataParameter parameter in Command.Parameters) {
                    cacheKey.Append(parameter.ParameterName + parameter.Value);
                }
            }
            cacheKey.Append(CustomCacheKeyPortion);
            return cacheKey.ToString();
		}

		/// <summary>
		/// Tells you whether the HTML was retrieved from the cache when using a CacheType of HTML
		/// </summary>
		public bool WasHTMLRetrievedFromTheCache {
			get { return _wasHTMLRetrievedFromTheCache; }
		}

		/// <summary>
		/// Returns the string of HTML (regardless of whether it was cached)
		/// </summary>
		public string CachedHTML {
			get { return _htmlToRender; }
		}


		/// <summary>
		/// This method renders the repeater control based on the value of the 
		/// SqlRepeaterCacheType propertys
		/// </summary>
		/// <param name="writer">The HtmlTexteWriter used to render the control</param>
		protected override void Render(HtmlTextWriter writer) {
			// Going form left to right through the if statements we are gradually handling
			// special cases consolidating each when all of the following hold true
			//		Repeater wasn't bound
			//		Repeater is being cached but we don't need to add it to the cache (SqlRepeaterCacheType isn't HTML)
			//		SqlRepeaterCacheType is HTML but content is already in the cache
			if (!_wasRepeaterBound) {
				base.Render(writer);
            } else if (CacheType != SqlRepeaterCacheType.HTML) {
				if (_renderRepeater)
					base.Render(writer);
            } else if (_wasHTMLRetrievedFromTheCache) {
				if (_renderRepeater)
        	        writer.Write( _htmlToRender );
            } else if (Items.Count == 0) {
                AddToCache(string.Empty);
            } else {
                StringWriter stringWriter = new StringWriter();
                HtmlTextWriter htmlwriter = new HtmlTextWriter( stringWriter );
                base.Render( htmlwriter );
                string htmlRenderedByRepeater = stringWriter.ToString();
               	AddToCache(htmlRenderedByRepeater);
				if (_renderRepeater)
        	        writer.Write( htmlRenderedByRepeater );
            }
		}

        #endregion

        #region Helper methods  (4)

        /// <summary>
        /// This method adds an input parameter to a database query by creating a new
        /// parameter object using the supplied properties and adding that onto the
        /// Parameters collection of the passed in IDbCommand object
        /// </summary>
        /// <param name="command">The IDbCommand against which to add the parameter</param>
        /// <param name="parameterName">The name of the parameter to look for in the stored procedure</param>
        /// <param name="type">The type of the parameter</param>
        /// <param name="value">The value to assign to the parameter (in most cases will choose this value from the Request object)</param>
        /// <param name="size">The size of the parameter as defined in the SP</param>
        /// <returns>The new IDbDataParameter</returns>
        private IDbDataParameter AddInputParameter(IDbCommand command, string parameterName, DbType type, object value, int size) {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.DbType = type;
            parameter.Size = size;
            parameter.Value = value;
            command.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// This method adds an input parameter to a database query by creating a new
        /// parameter object using the supplied properties and adding that onto the
        /// Parameters collection of the passed in IDbCommand object
        /// </summary>
        /// <param name="command">The IDbCommand against which to add the parameter</param>
        /// <param name="parameterName">The name of the parameter to look for in the stored procedure</param>
        /// <param name="type">The type of the parameter</param>
        /// <param name="value">The value to assign to the parameter (in most cases will choose this value from the Request object)</param>
        /// <returns>The new IDbDataParameter</returns>
        private IDbDataParameter AddInputParameter(IDbCommand command, string parameterName, DbType type, object value) {
            return AddInputParameter(command, parameterName, type, value, 0);
        }

        /// <summary>
        /// This method adds an input parameter to a database query by creating a new
        /// VarChar parameter object using the supplied properties and adding that onto the
        /// Parameters collection of the passed in IDbCommand object
        /// </summary>
        /// <param name="command">The IDbCommand against which to add the parameter</param>
        /// <param name="parameterName">The name of the parameter to look for in the stored procedure</param>
        /// <param name="parameterValue">The value to assign to the VarChar parameter</param>
        /// <returns>The new IDbDataParameter</returns>
        private IDbDataParameter AddInputParameter(IDbCommand command, string parameterName, string parameterValue) {
            return AddInputParameter(command, parameterName, DbType.AnsiString, parameterValue, parameterValue.Length);
        }

        #endregion
    }
}
