/*
 * A dialog page that searches people by name and division and lists them in a repeater, with most
 * of its behaviour set by the query string. Each load copies the script names and the
 * single-result flag into hidden inputs. A first request with a Search value fills the text box
 * and searches at once, unless a script for fetching results was named. With IsCallBack=true the
 * page writes only the rendered repeater and ends the response; on postbacks it searches with the
 * posted values.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.SqlClient;

namespace LanraZo.Modules.StaffDirectory
{
	public class SearchStaffDialog : System.Web.UI.Page
	{
		#region Declarations

		protected LanraZo.Code.Controls.CachedDropDownList DivisionDropDownList;
		protected System.Web.UI.WebControls.TextBox SearchInputTextBox;
		protected System.Web.UI.WebControls.Repeater SearchResultsRepeater;
		protected System.Web.UI.WebControls.Button SearchButton;
		protected System.Web.UI.HtmlControls.HtmlInputHidden JavaScriptFunctionValue;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ReturnSingleResultAutomaticallyHiddenValue;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ScriptToGetSearchResultsHiddenValue;
		protected System.Web.UI.WebControls.PlaceHolder NoUsersPlaceHolder;

		#endregion

		protected override void OnInit(EventArgs e)
		{
			base.OnInit (e);

			StaffDirectoryUtilities.InitializeDivisionDropDownList(DivisionDropDownList);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			JavaScriptFunctionValue.Value = Request.QueryString["scriptToRun"];
			// A missing flag becomes "false" and a supplied one is lowercased, so "True" is stored
			// as "true".
			ReturnSingleResultAutomaticallyHiddenValue.Value = (Request.QueryString["ReturnSingleResultAutomatically"] == null ? "false" : Request.QueryString["ReturnSingleResultAutomatically"].ToLower());
			ScriptToGetSearchResultsHiddenValue.Value = Request.QueryString["scriptToGetSearchResults"];

			if (Request.QueryString["Search"] != null && !IsPostBack)
			{
				SearchInputTextBox.Text = Request.QueryString["Search"];

				// The server-side search on first load runs only when no scriptToGetSearchResults
				// was supplied.
				if (ScriptToGetSearchResultsHiddenValue.Value == string.Empty)
					PerformSearch();
			}

			// This runs after the optional first-load search, so a callback that also carries
			// Search returns filled results. Response.End stops the request, so the postback
			// search below never runs for a callback.
			if (Request.QueryString["IsCallBack"] != null && Request.QueryString["IsCallBack"].ToLower() == "true")
			{
				HtmlTextWriter writer = new HtmlTextWriter(new System.IO.StreamWriter(Response.OutputStream));
				SearchResultsRepeater.RenderControl(writer);
				writer.Flush();

				Response.AddHeader("Content-Type", "text/xml");
				Response.End();	
			}

			if (IsPostBack)
				PerformSearch();
		}

		private void PerformSearch()
		{
			SqlConnection connection = null;
			
			try
			{
				connection = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoViewerConnectionString"]);

				// The search text is passed untrimmed and the region is empty; the connection is
				// created here and closed in the finally block even when the search throws.
				SearchStaffUtility.PerformUserSearch(connection, SearchInputTextBox.Text, DivisionDropDownList.SelectedItem.Value, string.Empty, true, SearchResultsRepeater);
			}
			finally
			{
				if (connection != null)
					connection.Close();				
			}

			// Counts come from the rows bound during the search, so the repeater and the no-users
			// placeholder are never both visible.
			SearchResultsRepeater.Visible = (SearchResultsRepeater.Items.Count == 0 ? false : true);
			NoUsersPlaceHolder.Visible = (SearchResultsRepeater.Items.Count == 0 ? true : false);
		}

		/// <summary>
		/// Unlike the staff control, this has no location-phone fallback, and it reads the
		/// "extension" column in lowercase.
		/// </summary>
		protected string GetPhoneNumber(object data)
		{
			IDataRecord dataRecord = data as IDataRecord;
			if (dataRecord == null)
				throw new ApplicationException("The parameter data is not an IDataRecord in the method GetPhoneNumber");

			if (Convert.IsDBNull(dataRecord["Phone"]))
				return string.Empty;

			return Utility.GetPhone((string)dataRecord["Phone"], Convert.ToString(dataRecord["extension"]), Convert.ToString(dataRecord["PhoneType"]));
		}
	}
}
