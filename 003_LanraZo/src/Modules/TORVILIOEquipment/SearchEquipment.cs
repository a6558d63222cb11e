/*
 * User control that lists equipment matching a chosen search field and term in a repeater. On the
 * first load the query string can preselect a field and term: UserID selects a Staff search and
 * stores the id in a hidden field, and LocationCode selects a location search. The search then
 * runs only when there is a term. Every postback runs the search again. PerformSearch picks one of
 * three stored procedures from the dropdown value, binds the reader to the repeater, and shows
 * either the results or the no-matches placeholder.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace LanraZo.Modules.TORVILIOEquipment
{
	public class SearchEquipment : LanraZoBaseUserControl
	{
		protected DropDownList SearchByDropDownList;
		protected TextBox SearchForTextBox;
		protected Button SearchButton;

		protected Repeater SearchResultsRepeater;

		protected PlaceHolder NoMatchesPlaceHolder;
		protected HtmlInputHidden UserIDHiddenValue;

		private string _database = ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if(!IsPostBack)
			{
				if(Request.QueryString["UserID"]!=null)
				{
					// The dropdown must contain a Staff item; FindByValue returns null otherwise.
					SearchByDropDownList.Items.FindByValue("Staff").Selected = true;
					UserIDHiddenValue.Value = Request.QueryString["UserID"];
				}

				// A Staff search still needs non-empty text to run, because both the check below
				// and PerformSearch require it. The User value supplies that text, while the id
				// itself comes from the hidden field.
				if(Request.QueryString["User"] != null)
					SearchForTextBox.Text = Request.QueryString["User"];

				// Checked after User, so when both are present LocationCode overwrites the text
				// and its item is selected too.
				if(Request.QueryString["LocationCode"]!=null)
				{
					SearchByDropDownList.Items.FindByValue("LocationCode").Selected = true;
					SearchForTextBox.Text = Request.QueryString["LocationCode"];
				}

				if(SearchForTextBox.Text!=string.Empty)
					PerformSearch();
			}
			else
				PerformSearch();
		}

		private void PerformSearch()
		{
			// Nothing is bound when either the field or the term is empty, so the repeater and
			// placeholders keep their current state.
			if(SearchByDropDownList.SelectedItem.Value == string.Empty || SearchForTextBox.Text == string.Empty)
				return;

			SqlDataReader dr = null;

			try
			{
				SqlCommand cmd = DatabaseConnection.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Clear();

				// These four fields share one procedure, which receives the field name itself as
				// @SearchFor.
				if(SearchByDropDownList.SelectedItem.Value == "TagNumber" || SearchByDropDownList.SelectedItem.Value == "SerialNumber" ||
					SearchByDropDownList.SelectedItem.Value == "Model" || SearchByDropDownList.SelectedItem.Value == "Manufacturer")
				{
					cmd.CommandText = _database + ".dbo.SearchEquipment";
					cmd.Parameters.Add("@SearchFor",SqlDbType.VarChar,20).Value = SearchByDropDownList.SelectedItem.Value;
					cmd.Parameters.Add("@SearchTerm", SqlDbType.VarChar, 100).Value = SearchForTextBox.Text.Trim();
				}
				else if(SearchByDropDownList.SelectedItem.Value == "LocationCode" || SearchByDropDownList.SelectedItem.Value == "LocationName" ||
					SearchByDropDownList.SelectedItem.Value == "LocationCity")
				{
					cmd.CommandText = _database + ".dbo.GetEquipmentForLocationCode";
					cmd.Parameters.Add("@LocationCode", SqlDbType.VarChar, 50).Value = SearchForTextBox.Text.Trim();
				}
				else if(SearchByDropDownList.SelectedItem.Value == "Staff")
				{
					cmd.CommandText = _database+ ".dbo.GetEquipmentForUserID";
					// A Staff search ignores the text box and uses the id in the hidden field.
					cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = Utility.GetInt(UserIDHiddenValue.Value);
				}
		
				if(DatabaseConnection.State==ConnectionState.Closed)
					DatabaseConnection.Open();

				dr = cmd.ExecuteReader();
				
				SearchResultsRepeater.DataSource = dr;
				SearchResultsRepeater.DataBind();

				// Items.Count reflects the rows bound just above, so an empty reader shows only
				// the no-matches placeholder.
				SearchResultsRepeater.Visible = (SearchResultsRepeater.Items.Count != 0);
				NoMatchesPlaceHolder.Visible = (SearchResultsRepeater.Items.Count == 0); 

				// Clearing the hidden id means a UserID from the query string feeds only the first
				// search after it is set.
				UserIDHiddenValue.Value = string.Empty;
			}
			finally
			{
				if(dr != null)
					dr.Close();
				
			}

		}
	}
}
