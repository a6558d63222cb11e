/*
 * Builds an HTML-encoded query string that carries the current page's item, module, type and
 * display date plus any other incoming parameters, and exposes it through QueryString.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using AlnoNo;

namespace LanraZo.Modules.Content
{
	public class UtilityLinks : LanraZoBaseUserControl
	{
		private string _queryString;
				
		public UtilityLinks()
		{
			QueryString = string.Empty;			
		}

		protected override void OnLoad(EventArgs e)
		{			
			base.OnLoad(e);
			
			StringBuilder queryStringBuilder = new StringBuilder();
			// The page's own values come first. Incoming parameters with these names, and media,
			// are skipped below.
			queryStringBuilder.Append("item=" + LanraZoPage.ItemID);
			queryStringBuilder.Append("&");
			queryStringBuilder.Append("module=" + LanraZoPage.ModuleID);
			queryStringBuilder.Append("&");
			queryStringBuilder.Append("type=" + LanraZoPage.TypeID);
			queryStringBuilder.Append("&");
			queryStringBuilder.Append("date=" + LanraZoPage.DisplayDate.ToShortDateString());

			foreach(string currentParamName in Request.QueryString)
			{
				string lowerCaseParamName = Convert.ToString(currentParamName).ToLower();
				if(lowerCaseParamName != "item" && lowerCaseParamName != "module" && lowerCaseParamName != "type" && lowerCaseParamName != "date" && lowerCaseParamName != "media")
					queryStringBuilder.Append("&" + (currentParamName == null ? string.Empty : HttpUtility.UrlEncode(currentParamName) + "=") + HttpUtility.UrlEncode(Request.QueryString[currentParamName]));
			}
			
			// The whole string is HTML-encoded, turning & into &amp; for embedding in markup.
			QueryString = Server.HtmlEncode(queryStringBuilder.ToString());
		}

		public string QueryString
		{
			get
			{
				return _queryString;
			}
			
			set
			{
				_queryString = value;
			}
		}		
	}
}
