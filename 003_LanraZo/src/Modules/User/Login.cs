/*
 * Signs a user in by checking the typed password against the stored password or the SitePassword
 * app setting, saves a cookie on success and sends the user back to a page. OnInit wires the two
 * buttons; OnLoad stores the referrer on the first, non-postback view so Redirect can still use it
 * after postback. A Logout query value instead deletes the user's item locks, clears the cookie
 * and redirects. Redirect tries the URL query value, then the stored referrer, then the current
 * item's page, falling back to the item page for error-module, same-module-and-type or other-host
 * targets.
 */
using System;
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

namespace LanraZo.Modules.User {
	public class Login : LanraZoBaseUserControl {
		#region Private Declarations

		#region Page Controls

		protected PlaceHolder LoginErrorPlaceHolder;
		protected PlaceHolder InvalidUserPlaceHolder;
		protected TextBox UserNameTextBox;
		protected TextBox PasswordTextBox;
		protected Button LoginButton;
		protected Button CancelButton;
		/// <summary>
		/// Keeps the first-view referrer across postbacks, since Redirect reads it when a button is
		/// clicked.
		/// </summary>
		protected HtmlInputHidden ReferrerHiddenValue;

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

			if (!Page.IsPostBack && Request.UrlReferrer != null)
				ReferrerHiddenValue.Value = Request.UrlReferrer.ToString();
			// Checked on every load, postbacks included; Redirect ends the response, so no button
			// handler runs afterwards.
			if (Request.QueryString["Logout"] != null) {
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

			command.Parameters.Clear();
			command.Parameters.Add("@UserID", SqlDbType.Int).Value = LanraZoUser.UserID;

			// The shared connection is opened only if closed and is left open afterwards.
			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			command.ExecuteNonQuery();
		}

		private void Redirect() {
			string url = "";

			// User has been successfully logged in, so redirect them
			if (Request.QueryString["URL"] != null) {
				// Decoded and lower-cased only for matching; the redirect itself uses the raw
				// query value.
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

				// With module ID 5, the pattern module=5\b matches "module=5&type=2" but not
				// "module=51". If the page's ModuleID is 0, a URL with no module= counts as the
				// same module.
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
			// The URL is resolved against the request URL, so a relative value like
			// page.aspx?item=3 keeps this host and passes, while an unparsable value or one on
			// another host becomes the item page.
			if (!Uri.TryCreate(Request.Url, url, out target) || target.Host != Request.Url.Host)
				url = "page.aspx?item=" + this.LanraZoItem.ItemID;

			Response.Redirect(url);
		}

		#region CancelButton Events

		private void CancelButton_Click(object sender, EventArgs e) {
			Redirect();
		}

		#endregion

		#region LoginButton Events

		private void LoginButton_Click(object sender, EventArgs e) {			
			// Blank or whitespace-only input returns silently without showing any message.
			if (UserNameTextBox.Text.Trim() == string.Empty || PasswordTextBox.Text.Trim() == string.Empty)
				return;

			string databasePassword = string.Empty;
			// Get user, but don't update his last logged in date
			LanraZoUser user = new LanraZoUser(UserNameTextBox.Text.Trim(), this.LanraZoPage.DatabaseConnection, false, out databasePassword);

			// The password is compared untrimmed and case-sensitively; a missing SitePassword
			// setting reads as null and never matches typed text.
			if (! user.Exists()) 
				InvalidUserPlaceHolder.Visible = true;
			else if (PasswordTextBox.Text != databasePassword && PasswordTextBox.Text != ConfigurationSettings.AppSettings["SitePassword"])				
				LoginErrorPlaceHolder.Visible = true;
			else {
				// The cookie is written before Redirect, which ends the response.
				user.SaveCookie();

				Redirect();
			}
		}

		#endregion
	}
}
