using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;

namespace LanraZo {
	/// <summary>
	/// Access to the various user groups and attributes associated with them.
	/// </summary>
	public class LanraZoGroup {
		
		#region Properties
		private int _groupID;
		private string _groupName;
		
        /// <summary>
		/// The group's unique ID 
        /// </summary>
		public int GroupID {
			get { return _groupID; }
		}

        /// <summary>
		/// The group's name 
        /// </summary>
		public string GroupName {
			get { return _groupName; }
		}
		#endregion
		
		#region Constructors
        /// <summary>
        /// Builds a LanraZoGroup object from a specified id and name
        /// </summary>
        /// <param name="groupID">ID</param>
        /// <param name="groupName">name</param>
		public LanraZoGroup(int groupID, string groupName) {
			_groupID = groupID;
			_groupName = groupName;
		}

		#endregion
		
        #region Static Methods
		/// <summary>
		/// This method gets a list of all of the LanraZoGroup objects (mostly for administration
		/// by the user).
		/// </summary>
        /// <param name="connection">THe SqlConnection to use for the DB calls</param>
        /// <param name="page">The currrent page (so we can use its cache)</param>
		/// <returns></returns>
		public static IList GetGroups(SqlConnection connection, System.Web.UI.Page page) {
            TimeSpan cacheTime = TimeSpan.FromMinutes(5);

            IList groups;
            if (page.Cache["LanraZoGroups"] == null || !(page.Cache["LanraZoGroups"] is IList)) {
			    SqlDataReader dr = null;
			    try {
				    SqlCommand cmd = connection.CreateCommand();
				    cmd.CommandType = CommandType.StoredProcedure;
				    cmd.CommandText = "dbo.GetGroups";
				    cmd.Parameters.Clear();
                    if (connection.State == ConnectionState.Closed)
				        connection.Open();
				    dr = cmd.ExecuteReader();
				
				    groups = new ArrayList();
				
				    while (dr.Read()) {
					    groups.Add( new LanraZoGroup( Convert.ToInt32(dr["GroupID"]), Convert.ToString(dr["Name"]) ) );
				    }
                    page.Cache.Add(
                            "LanraZoGroups",                  // the cache key 
                            groups,                          // The object to put in the cache
                            null,                           // no file dependency
                            DateTime.Now.Add(cacheTime),    // the amount of time to cache the file
                            TimeSpan.Zero,                  // no timeout from last access time
                            System.Web.Caching.CacheItemPriority.Normal,       // Default cache priority
                            null);                          // no callback function

			    } finally {
				    if (dr != null)
					    dr.Close();
			    }
            } else {
                groups = (IList)page.Cache["LanraZoGroups"];
            }			
			
			return groups;
		}
		#endregion
	}
}
