using System.Data.SqlClient;
using System.Configuration;

namespace LanraZo {
	/// <summary>
	/// A LanraZoDatabase represents database access.  This is not an existing database
	/// object, but as a way to point each user to the correct database so we can
	/// control security access by database.
	/// </summary>
	public class LanraZoDatabase {
		#region Methods
        /// <summary>
        /// Get the database for the user given the user's authority level
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static SqlConnection GetConnectionForUser(LanraZoUser user) {
			if (user == null || user.MaxAuthority < 5)
				return new SqlConnection(ConfigurationSettings.AppSettings["LanraZoEditorConnectionString"]);
			else
				return new SqlConnection(ConfigurationSettings.AppSettings["LanraZoAdminConnectionString"]);
		}

        /// <summary>
        /// Get a database owner connection (which has access to all sets of database tables
        /// not just the lanrazo tables).
        /// </summary>
        public static SqlConnection GetDatabaseOwnerConnection() {
            return new SqlConnection(ConfigurationSettings.AppSettings["LanraZoDatabaseOwnerConnectionString"]);
        }

        /// <summary>
        /// Get a database viewer connection (which only has read-access to the lanrazo tables).
        /// </summary>
        public static SqlConnection GetDatabaseViewerConnection() {
            return new SqlConnection(ConfigurationSettings.AppSettings["LanraZoViewerConnectionString"]);
        }
		#endregion
    }
}
