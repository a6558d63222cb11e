/*
 * Helpers for the staff directory controls. The authority and division getters each open their own
 * viewer connection and run dbo.GetStaffDirectoryAuthority, reading one of its two output
 * parameters, so a caller needing both makes two round trips. Members of the Content/LanraZoAdmin
 * group get authority 5 without any query. PerformUserSearch builds the dbo.SearchStaff command
 * and either lets a SqlRepeater bind it or binds a plain Repeater from a reader.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using LanraZo.Code.Controls;

namespace LanraZo.Modules.StaffDirectory
{
	/// <summary>
	/// What the staff directory controls share: the user's staff directory authority
	/// (below 4 none, 4 within his own division, 5 everything) and division, and the
	/// division drop down list.
	/// </summary>
	public class StaffDirectoryUtilities
	{
		public static int GetStaffDirectoryAuthorityID(LanraZoUser user, LanraZoSiteConfig siteConfig)
		{
			if (user.IsInGroup(siteConfig.GetGroupID("Content", "LanraZoAdmin"))) return 5;
			return GetStaffDirectoryInformation(user, "@AuthorityID");
		}

		public static int GetStaffDirectoryDivisionID(LanraZoUser user)
		{
			return GetStaffDirectoryInformation(user, "@DivisionID");
		}

		private static int GetStaffDirectoryInformation(LanraZoUser user, string parameterName)
		{
			SqlConnection connection = LanraZoDatabase.GetDatabaseViewerConnection();
			try
			{
				SqlCommand command = connection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.GetStaffDirectoryAuthority";
				command.Parameters.Add("@UserID", SqlDbType.Int).Value = user.UserID;
				command.Parameters.Add("@AuthorityID", SqlDbType.Int).Direction = ParameterDirection.Output;
				command.Parameters.Add("@DivisionID", SqlDbType.Int).Direction = ParameterDirection.Output;
				connection.Open();
				command.ExecuteNonQuery();
				// A NULL output becomes 0, which for the authority is below 4 and so means no
				// staff directory rights.
				return Convert.IsDBNull(command.Parameters[parameterName].Value) ? 0 : (int)command.Parameters[parameterName].Value;
			}
			finally
			{
				connection.Close();
			}
		}

		public static void InitializeDivisionDropDownList(CachedDropDownList dropDownList)
		{
			SqlConnection connection = LanraZoDatabase.GetDatabaseViewerConnection();
			try
			{
				SqlCommand command = connection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.GetDivisions";
				// The list caches under the fixed key "Division" for five minutes. The command is
				// only handed over, not run here, and the finally closes the connection after
				// Initialize returns.
				dropDownList.CacheKey = "Division";
				dropDownList.CacheTime = TimeSpan.FromMinutes(5);
				dropDownList.DataTextField = "Name";
				dropDownList.DataValueField = "DivisionID";
				dropDownList.Initialize(command);
			}
			finally
			{
				connection.Close();
			}
		}
	}

	/// <summary>
	/// The person search of the staff directory and its search dialog.
	/// </summary>
	public class SearchStaffUtility
	{
		public static void PerformUserSearch(SqlConnection connection, string searchText, string divisionID, string region, bool showAllPhoneNumbers, Repeater repeater)
		{
			SqlCommand command = connection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.SearchStaff";
			command.Parameters.Add("@SearchText", SqlDbType.NVarChar, 100).Value = searchText;
			// A division or region that Utility.IsInt rejects is sent as NULL; the object cast
			// gives both branches of ?: one type.
			command.Parameters.Add("@DivisionID", SqlDbType.Int).Value = Utility.IsInt(divisionID) ? (object)Convert.ToInt32(divisionID) : DBNull.Value;
			command.Parameters.Add("@Region", SqlDbType.Int).Value = Utility.IsInt(region) ? (object)Convert.ToInt32(region) : DBNull.Value;
			command.Parameters.Add("@ShowAllPhoneNumbers", SqlDbType.Bit).Value = showAllPhoneNumbers;

			SqlRepeater sqlRepeater = repeater as SqlRepeater;
			// A SqlRepeater gets the command and binds itself, so on this path the connection is
			// neither opened nor read here.
			if (sqlRepeater != null)
			{
				sqlRepeater.Command = command;
				sqlRepeater.SqlQuery = command.CommandText;
				sqlRepeater.UseStoredProcedure = true;
				sqlRepeater.DataBind();
				return;
			}

			if (connection.State == ConnectionState.Closed) connection.Open();
			SqlDataReader reader = command.ExecuteReader();
			try
			{
				// The reader must stay open while DataBind walks it, so it is closed only
				// afterwards; the connection stays open for the caller.
				repeater.DataSource = reader;
				repeater.DataBind();
			}
			finally
			{
				reader.Close();
			}
		}
	}
}
