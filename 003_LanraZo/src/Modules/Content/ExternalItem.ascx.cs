/*
 * Shows an external item in one of two ways: it redirects the visitor to the item's URL, or it
 * embeds the item's content. LoadContent reads the stored content, type and URL, then picks the
 * visible placeholder or redirects. Output is never cached.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace LanraZo.Modules.Content {
	/// <summary>
	/// Used to show the content for ExternalItems (Redirect and Embed)
	/// </summary>
	public class ExternalItem : BaseItem {
		protected System.Web.UI.WebControls.PlaceHolder EmbedPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder RedirectPlaceHolder;
		/// <summary>
		/// Both fields are filled from the first result row and stay null if the procedure returns
		/// nothing.
		/// </summary>
		private string _externalItemType, _url;

		public string ExternalItemType {
			get { return _externalItemType; }
			set { _externalItemType = value; }
		}

		public string Url {
			get { return _url; }
			set { _url = value; }
		}

		protected override void LoadContent() {
			SqlCommand cmd = this.DatabaseConnection.CreateCommand();
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.CommandText = "dbo.GetExternalContent";
			cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = LanraZoPage.ItemID;

			SqlDataReader reader = null;
			try {
				if (this.DatabaseConnection.State == ConnectionState.Closed)
					this.DatabaseConnection.Open();

				reader = cmd.ExecuteReader();

				// Only the first row is read. With no row, the type stays null and the final
				// branch throws.
				if (reader.Read()) {
					this.Content = Convert.ToString(reader["Content"]);
					_externalItemType = Convert.ToString(reader["ExternalContentType"]);
					_url = Convert.ToString(reader["Url"]);
				}
			} finally {
				if (reader != null) reader.Close();
			}

			// Redirect items send users with authority below 2 straight to the URL.
			// Higher-authority users stay on the page and see the redirect placeholder instead, so
			// the item can still be managed.
			if (_externalItemType == "Redirect" && this.LanraZoPage.UserAuthority < 2)
				base.Response.Redirect(_url);
			else if (_externalItemType == "Redirect") {
				this.RedirectPlaceHolder.Visible = true;
				this.EmbedPlaceHolder.Visible = false;
			} else if (_externalItemType == "Embed") {
				this.RedirectPlaceHolder.Visible = false;
				this.EmbedPlaceHolder.Visible = true;
			} else
				throw new ApplicationException("Invalid ExternalContentType (" + _externalItemType + ").");
		}

		/// <summary>
		/// Caching is off because the redirect decision depends on each user's authority.
		/// </summary>
		public override bool ShouldCache {
			get {
				return false;
			}
		}
	}
}
