using System;
using System.Collections;
using System.Configuration;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Novell.Directory.Ldap;

namespace LanraZo.Modules.User {
	public class LDAPLogin : LanraZoBaseUserControl {
		#region Private Declarations

		#region Page Controls

		protected PlaceHolder NovellLoginErrorPlaceHolder;
		protected PlaceHolder FixedLoginPlaceHolder;
		protected PlaceHolder ContextDoesNotExistPlaceHolder;
		protected PlaceHolder InvalidUserPlaceHolder;
		protected TextBox UserNameTextBox;
		protected TextBox PasswordTextBox;
		protected Button LoginButton;
		protected Button CancelButton;
		protected HtmlInputHidden ReferrerHiddenValue;
		protected PlaceHolder MultipleContexsFoundPlaceHolder;

		#endregion
 
		#endregion

		#region Web Form Designer generated code

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			CancelButton.Click += new EventHandler(CancelButton_Click);
			LoginButton.Click += new EventHandler(LoginButton_Click);
		}

		#endregion

		#region Page Events

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			if (!Page.IsPostBack && Request.UrlReferrer != null) {
				ReferrerHiddenValue.Value = Request.UrlReferrer.ToString();
			}

			if (Request.QueryString["UpdateContext"] != null && Request.Form[LoginButton.UniqueID] == null && Request.Form[CancelButton.UniqueID] == null) {
				UpdateContext();
			}
			else if (Request.QueryString["Logout"] != null) {
				// Perform some logout tasks like deleteting locks
				DeleteItemLocks();

				// Cookies are cleared, cannot be delayed, so do them first, then redirect
				this.LanraZoPage.LanraZoUser.ClearCookie();
				
				Redirect();
			}
		}

		#endregion


		private void DeleteItemLocks() {
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandText = "dbo.DeleteLocksForUser";
			command.CommandType = CommandType.StoredProcedure;

			command.Parameters.Add("@UserID", SqlDbType.Int).Value = LanraZoUser.UserID;

			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			command.ExecuteNonQuery();
		}
		
		private void Redirect() {
			string url = "";

			// User has been successfully logged in, so redirect them
			if (Request.QueryString["URL"] != null) {
				string destinationUrlQueryString = (Request.QueryString["URL"] == null) ? string.Empty : Server.UrlDecode(Request.QueryString["URL"]).ToLower();

				// If destination url is in the error module, use default URL
				if (Regex.IsMatch(destinationUrlQueryString, "module=" + this.LanraZoSiteConfig.GetModuleID("Error").ToString() + "\\b"))
					url = "page.aspx?item=" + this.LanraZoItem.ItemID;
				// If destination url is in the same module and of the same type, use the default url
				else if ((Regex.IsMatch(destinationUrlQueryString, "module=" + this.LanraZoPage.ModuleID.ToString() + "\\b") ||  (this.LanraZoPage.ModuleID == 0 && !Regex.IsMatch(destinationUrlQueryString, "module=")))
					&& (Regex.IsMatch(destinationUrlQueryString, "type=" + this.LanraZoPage.TypeID.ToString() + "\\b") || (this.LanraZoPage.TypeID == 0 && Regex.IsMatch(destinationUrlQueryString, "type="))))
					url = "page.aspx?item=" + this.LanraZoItem.ItemID;
				else
					url = Request.QueryString["URL"];
			}
				// No destination URL available, but a referrer is, use that
			else if (ReferrerHiddenValue.Value != string.Empty) {
				string referrerHiddenValue = ReferrerHiddenValue.Value.ToLower();

				if (Regex.IsMatch(referrerHiddenValue, "module=" + this.LanraZoSiteConfig.GetModuleID("Error").ToString() + "\\b"))
					url = "page.aspx?item=" + this.LanraZoItem.ItemID;
				else if ((Regex.IsMatch(referrerHiddenValue, "module=" + this.LanraZoPage.ModuleID.ToString() + "\\b") || (this.LanraZoPage.ModuleID == 0 && !Regex.IsMatch(referrerHiddenValue, "module=")))
					&& (Regex.IsMatch(referrerHiddenValue, "type=" + this.LanraZoPage.TypeID.ToString() + "\\b") || (this.LanraZoPage.TypeID == 0 && Regex.IsMatch(referrerHiddenValue, "type="))))
					url = "page.aspx?item=" + this.LanraZoItem.ItemID;
				else
					url = ReferrerHiddenValue.Value;
			}
			else
				url = "page.aspx?item=" + this.LanraZoItem.ItemID;

			// Only go back to a page of this site
			Uri target;
			if (!Uri.TryCreate(Request.Url, url, out target) || target.Host != Request.Url.Host)
				url = "page.aspx?item=" + this.LanraZoItem.ItemID;

			Response.Redirect(url);
		}

		#region Update Context

		/// <summary>
		/// UpdateContext.  Updates context for a user using what their context was in Novell
		/// </summary>
		private void UpdateContext() {
			LdapConnection connection = null;

			try {
				string userName = Request.QueryString["UserName"].Trim();

				connection = new LdapConnection();
				connection.Connect(this.LanraZoControlConfig["LdapServerAddress"], Convert.ToInt32(this.LanraZoControlConfig["LdapServerPort"]));
				LdapSearchResults searchResults = connection.Search(  
					string.Empty, // Start from the top
					LdapConnection.SCOPE_SUB, // Search the whole subtree
					"CN=" + EscapeLdapFilterValue(userName), // Search for users with this name
					null, // All attributes are retrieved
					false);

				IList contexts = new ArrayList();

				while (searchResults.hasMore()) {
					LdapEntry nextEntry = null;

					try {
						nextEntry = searchResults.next();

						// Determine if this is a candidate context to be used.  This code makes sure we don't
						// use a disabled LDAP account or an alias (which is also considered an LDAP account).
						// Checking for an alias is an issue, since the alias never has the loginDisabled attribute on it.
						bool isLoginDisabled = false;
						bool isAlias = false;

						foreach (LdapAttribute attribute in nextEntry.getAttributeSet()) {
							if (string.Compare(attribute.Name, "loginDisabled", true) == 0 && string.Compare(attribute.StringValue, "TRUE", true) == 0)
								isLoginDisabled = true;
							else if (string.Compare(attribute.Name, "objectClass", true) == 0 && string.Compare(attribute.StringValue, "alias", true) == 0)
								isAlias = true;
						}
						
						if (!isLoginDisabled && !isAlias)
							contexts.Add(nextEntry.DN.Substring(nextEntry.DN.IndexOf(",") + 1));
					}
					catch (Exception) {}
				}

				connection.Disconnect();

				if (contexts.Count == 0) {
					ContextDoesNotExistPlaceHolder.Visible = true;
					return;
				}
				else if (contexts.Count > 1)
					MultipleContexsFoundPlaceHolder.Visible = true;
				
				SqlCommand command = this.LanraZoPage.DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.UpdateUserContext";
				command.Parameters.Clear();
				command.Parameters.Add("@UserName", SqlDbType.NVarChar, userName.Length).Value = userName;
				command.Parameters.Add("@Context", SqlDbType.NVarChar, ((string) contexts[0]).Length).Value = (string) contexts[0];

				if (this.LanraZoPage.DatabaseConnection.State == ConnectionState.Closed)
					this.LanraZoPage.DatabaseConnection.Open();

				command.ExecuteNonQuery();

				FixedLoginPlaceHolder.Visible = true;
			}
			finally {
				if (connection != null)
					connection.Disconnect();
			}
		}

		private static string EscapeLdapFilterValue(string value) {
			return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
		}

		#endregion

		#region CancelButton Events

		private void CancelButton_Click(object sender, EventArgs e) {
			Redirect();
		}

		#endregion

		#region LoginButton Events

		private void LoginButton_Click(object sender, EventArgs e) {			
			if (UserNameTextBox.Text.Trim() == string.Empty || PasswordTextBox.Text.Trim() == string.Empty)
				return;

			string databasePassword = string.Empty;
			// Get user, but don't update his last logged in date
			LanraZoUser user = new LanraZoUser(UserNameTextBox.Text.Trim(), this.LanraZoPage.DatabaseConnection, false, out databasePassword);

			if (! user.Exists()) 
				InvalidUserPlaceHolder.Visible = true;
			else if (PasswordTextBox.Text != databasePassword && PasswordTextBox.Text != ConfigurationSettings.AppSettings["SitePassword"] && ! IsNovellLoginSuccessful(user))				
				NovellLoginErrorPlaceHolder.Visible = true;
			else {
				user.SaveCookie();

				Redirect();
			}
		}

		#endregion

		private bool IsNovellLoginSuccessful(LanraZoUser user) {
			LdapConnection connection = null;

			try {
				connection = new LdapConnection();
				connection.Connect(this.LanraZoControlConfig["LdapServerAddress"], Convert.ToInt32(this.LanraZoControlConfig["LdapServerPort"]));

				try {
					if (connection.Compare("CN=" + UserNameTextBox.Text + "," + user.Context, new LdapAttribute("userpassword", new string[] { PasswordTextBox.Text }))) {
						return true;
					}
				}
					// For some reason this is erroring out whenever the wrong login is performed
				catch (Exception) {}

				return false;
			}
			catch (System.Net.Sockets.SocketException) {
				Response.Redirect(this.LanraZoPage.GetUrl("Error","LoginError",false));
				return false;
			}
			finally {
				if (connection != null)
					connection.Disconnect();
			}
		}

		/// <summary>
		/// Novell passes us the context the way it would be in a path, separated by slashes.
		/// This function converts the Novell context to the database context, separated by commas
		/// and in reverse order.
		/// </summary>
		private string ConvertContext(string oldContext) {
			string newContext = string.Empty;

			foreach (string groupName in Regex.Split(oldContext, "/")) {
				if (groupName.Trim() != string.Empty) {
					if (newContext == string.Empty)
						newContext = groupName.Trim();
					else
						newContext = groupName.Trim() + "," + newContext;
				}
			}

			return newContext;
		}
	}
}
