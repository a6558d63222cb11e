/*
 * Searches location codes through a stored procedure and lists the matches in a repeater. On the
 * first request it fills the hidden script field, the search text and the search-by choice from
 * the query string. On every load, first request or postback, it then runs the search with the
 * current text box and dropdown values. A term that contains a location-code pattern is cut down
 * to that code and switches the search mode to LocationCode.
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
	public class SearchLocationCode : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DropDownList SearchByDropDownList;
		protected System.Web.UI.WebControls.TextBox SearchForTextBox;
		protected System.Web.UI.WebControls.PlaceHolder NoMatchesPlaceHolder;
		protected System.Web.UI.WebControls.Repeater SearchResultsRepeater;
		protected System.Web.UI.WebControls.Button SearchButton;
		protected System.Web.UI.WebControls.Button CancelButton;
		protected System.Web.UI.HtmlControls.HtmlInputHidden JavaScriptFunctionHiddenValue;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			if (!IsPostBack)
			{
				// scriptToRun is kept in a hidden input so it survives later postbacks, when the
				// query string is no longer read.
				JavaScriptFunctionHiddenValue.Value = Request.QueryString["scriptToRun"];
				SearchForTextBox.Text = (Request.QueryString["Search"] == null ? string.Empty : Request.QueryString["Search"]);

				// FindByValue returns null when SearchBy is absent or unknown, and IndexOf(null)
				// gives -1, so the dropdown keeps its default selection.
				int index = SearchByDropDownList.Items.IndexOf(SearchByDropDownList.Items.FindByValue(Request.QueryString["SearchBy"]));
				if (index != -1)
					SearchByDropDownList.SelectedIndex = index;
			}

			PerformSearch();
		}


		private void PerformSearch()
		{
			// Empty or whitespace-only text skips the query, so the repeater and the no-matches
			// placeholder keep their markup visibility.
			if (SearchForTextBox.Text.Trim() == string.Empty)
				return;

			string searchString = SearchForTextBox.Text.Trim();

			// Check to see if the search term is a location code (###-??-###-??-?)
			//
			System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(searchString, @"\d\d\d-\w\w-\d\d\d-\w\w-\w", System.Text.RegularExpressions.RegexOptions.Compiled);
			if (match.Success)
			{
				searchString = match.Value;

				// Automatically change the search for to location code search
				//
				SearchByDropDownList.SelectedIndex = SearchByDropDownList.Items.IndexOf(SearchByDropDownList.Items.FindByValue("LocationCode"));
			}
			
			SqlConnection connection = null;
			SqlDataReader reader = null;

			try
			{
				connection = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoViewerConnectionString"]);
				SqlCommand command = connection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.SearchLocationCodes";
				command.Parameters.Clear();
				// @SearchFor carries the selected dropdown value, which is "LocationCode" after an
				// automatic switch above.
				command.Parameters.Add("@SearchFor", SqlDbType.VarChar, 20).Value = SearchByDropDownList.SelectedItem.Value;
				command.Parameters.Add("@SearchTerm", SqlDbType.VarChar, 100).Value = searchString;

				if (connection.State == ConnectionState.Closed)
					connection.Open();

				reader = command.ExecuteReader();

				SearchResultsRepeater.DataSource = reader;
				SearchResultsRepeater.DataBind();

				// Items.Count is the number of rows just bound, so exactly one of the repeater and
				// the placeholder is shown.
				SearchResultsRepeater.Visible = (SearchResultsRepeater.Items.Count != 0);
				NoMatchesPlaceHolder.Visible = (SearchResultsRepeater.Items.Count == 0);
			}
			finally
			{
				// The reader is closed before its connection; the finally block also runs when the
				// query throws, and the exception still propagates.
				if (reader != null)
					reader.Close();
				if (connection != null)
					connection.Close();
			}
		}
	}
}
