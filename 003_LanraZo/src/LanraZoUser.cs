using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using LanraZo.WebServices.GetUserInformation;

namespace LanraZo
{
	/// <summary>
	/// A LanraZoUser is the person making the request: the user named in the login cookie,
	/// or an anonymous user when there is none.
	/// </summary>
	public class LanraZoUser
	{
		private const string COOKIE_NAME = "LanraZoUser";

		private int _userID;
		private string _userName;
		private string _firstName;
		private string _lastName;
		private string _context;
		private bool _isLoggedIn;
		private IList _groupIDs;
		private Hashtable _authorities;

		#region Constructors
		private LanraZoUser()
		{
			_userName = string.Empty;
			_firstName = string.Empty;
			_lastName = string.Empty;
			_context = string.Empty;
			_groupIDs = new ArrayList();
			_authorities = new Hashtable();
		}

		/// <summary>
		/// Reads the user with this user name, his groups and his authorities.
		/// </summary>
		public LanraZoUser(string userName, SqlConnection connection, bool updateLastLoggedIn, out string databasePassword) : this()
		{
			databasePassword = null;
			SqlCommand command = connection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.GetLanraZoUser";
			command.Parameters.Add("@UserName", SqlDbType.NVarChar, 50).Value = userName;
			command.Parameters.Add("@UpdateLastLoggedIn", SqlDbType.Bit).Value = updateLastLoggedIn;

			if (connection.State == ConnectionState.Closed) connection.Open();
			SqlDataReader reader = command.ExecuteReader();
			try
			{
				if (!reader.Read()) return;
				_userID = Convert.ToInt32(reader["UserID"]);
				_userName = Convert.ToString(reader["UserName"]);
				_firstName = Convert.ToString(reader["FirstName"]);
				_lastName = Convert.ToString(reader["LastName"]);
				_context = Convert.ToString(reader["Context"]);
				databasePassword = Convert.ToString(reader["Password"]);

				reader.NextResult();
				while (reader.Read()) _groupIDs.Add(Convert.ToInt32(reader["GroupID"]));

				reader.NextResult();
				while (reader.Read())
				{
					int itemID = Convert.ToInt32(reader["ItemID"]);
					int authority = Convert.ToInt32(reader["Authority"]);
					if (!_authorities.ContainsKey(itemID) || (int)_authorities[itemID] < authority) _authorities[itemID] = authority;
				}
			}
			finally
			{
				reader.Close();
			}
		}
		#endregion

		#region Properties
		public int UserID { get { return _userID; } }
		public string FirstName { get { return _firstName; } }
		public string LastName { get { return _lastName; } }
		public string Context { get { return _context; } }
		public bool IsLoggedIn { get { return _isLoggedIn; } }

		/// <summary>
		/// The highest authority the user has over any item (0 to 5).
		/// </summary>
		public int MaxAuthority
		{
			get
			{
				int maxAuthority = 0;
				foreach (int authority in _authorities.Values) maxAuthority = Math.Max(maxAuthority, authority);
				return maxAuthority;
			}
		}

		public bool CanViewInactiveItems { get { return MaxAuthority > 1; } }
		#endregion

		#region Methods
		/// <summary>
		/// Gets the user of the current request from the login cookie; an anonymous user when
		/// there is no valid cookie.
		/// </summary>
		public static LanraZoUser GetLanraZoUser()
		{
			HttpCookie cookie = HttpContext.Current.Request.Cookies[COOKIE_NAME];
			if (cookie == null || cookie.Value == string.Empty) return new LanraZoUser();

			string userName;
			try
			{
				userName = new CookieEncryptor().DecryptText(cookie.Value);
			}
			catch (Exception)
			{
				return new LanraZoUser();
			}

			string databasePassword;
			SqlConnection connection = LanraZoDatabase.GetDatabaseViewerConnection();
			try
			{
				LanraZoUser user = new LanraZoUser(userName, connection, false, out databasePassword);
				user._isLoggedIn = user.Exists();
				return user;
			}
			finally
			{
				connection.Close();
			}
		}

		public bool Exists()
		{
			return _userID != 0;
		}

		public void SaveCookie()
		{
			HttpContext.Current.Response.Cookies.Add(new HttpCookie(COOKIE_NAME, new CookieEncryptor().EncryptText(_userName)));
		}

		public void ClearCookie()
		{
			HttpCookie cookie = new HttpCookie(COOKIE_NAME, string.Empty);
			cookie.Expires = DateTime.Now.AddYears(-1);
			HttpContext.Current.Response.Cookies.Add(cookie);
		}

		public bool IsInGroup(int groupID)
		{
			return _groupIDs.Contains(groupID);
		}

		/// <summary>
		/// The user's authority over the last item of a comma separated lineage: the highest
		/// authority given on any item of the lineage.
		/// </summary>
		public int GetAuthorityForLineage(string lineage)
		{
			int authority = 0;
			foreach (string itemID in lineage.Split(','))
				if (Utility.IsInt(itemID) && _authorities.ContainsKey(Convert.ToInt32(itemID)))
					authority = Math.Max(authority, (int)_authorities[Convert.ToInt32(itemID)]);
			return authority;
		}

		public int GetAuthorityForItem(int itemID)
		{
			return GetAuthorityForLineage(itemID.ToString());
		}

		/// <summary>
		/// Gets the information of the one member of a single member group.
		/// </summary>
		public static User GetUserInformationFromSingleMemberGroup(int groupID, SqlConnection connection)
		{
			SqlCommand command = connection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.GetSingleMemberGroupUserID";
			command.Parameters.Add("@GroupID", SqlDbType.Int).Value = groupID;
			SqlParameter userID = command.Parameters.Add("@UserID", SqlDbType.Int);
			userID.Direction = ParameterDirection.Output;

			if (connection.State == ConnectionState.Closed) connection.Open();
			command.ExecuteNonQuery();

			return new GetUserInformation().GetInformation(Convert.IsDBNull(userID.Value) ? 0 : (int)userID.Value);
		}
		#endregion
	}
}
