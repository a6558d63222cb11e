/*
 * Page that searches equipment by a chosen field, limited to a location code when the query string
 * supplies one. On the first load, SearchBy and SearchFor from the query string preselect the
 * field and term, and the search runs only when both are present. Every postback searches again.
 * SearchEquipment narrows any term that looks like a tag to the tag alone and forces a tag search.
 * It then calls one stored procedure and binds the reader to a repeater. GetTagNumber renders each
 * bound row's tag as plain text or as an anchor, depending on the row's LoanTransactionID.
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
using System.Text.RegularExpressions;



namespace LanraZo.Modules.TORVILIOEquipment
{
	public class SearchEquipmentDialog : Page
	{
		private string _database = ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
		protected DropDownList SearchByDropDownList;
		protected TextBox SearchForTextBox;
		protected PlaceHolder NoMatchesPlaceHolder;
		protected Repeater SearchResultsRepeater;
		protected Button SearchButton;
		protected Button CancelButton;
		protected PlaceHolder NoLocationCodePlaceHolder;
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if(!IsPostBack)
			{
				// SearchBy is applied only when it matches an existing dropdown value; otherwise
				// the default selection stays.
				if(Request.QueryString["SearchBy"] != null && Request.QueryString["SearchBy"] != string.Empty && SearchByDropDownList.Items.FindByValue(Request.QueryString["SearchBy"]) != null)
					SearchByDropDownList.SelectedIndex = SearchByDropDownList.Items.IndexOf(SearchByDropDownList.Items.FindByValue(Request.QueryString["SearchBy"]));

				if(Request.QueryString["SearchFor"] != null && Request.QueryString["SearchFor"] != string.Empty)
					SearchForTextBox.Text = Request.QueryString["SearchFor"];

				if(Request.QueryString["SearchBy"] != null && Request.QueryString["SearchBy"] != string.Empty && Request.QueryString["SearchFor"] != null && Request.QueryString["SearchFor"] != string.Empty)
					SearchEquipment();
			}
			else
				SearchEquipment();
			// This runs on every load, so the no-location placeholder shows whenever the query
			// string has no LocationCode.
			NoLocationCodePlaceHolder.Visible = (Request.QueryString["LocationCode"] == null || Request.QueryString["LocationCode"] == string.Empty);			
		}

		private void SearchEquipment()
		{
			string searchFor =  SearchForTextBox.Text.Trim();

			if(searchFor == string.Empty)
				return;

			SqlConnection dbConnection = null;
			SqlDataReader dr = null;


			// The pattern matches one word character followed by five digits anywhere in the term.
			// The term "desk A12345 lab" becomes "A12345" and switches the search to TagNumber.
			// Because \w also matches digits, "123456" matches too.
			Match match =  Regex.Match(searchFor,@"\w\d\d\d\d\d", RegexOptions.Compiled);
			if(match.Success)
			{
				searchFor = match.Value;
				SearchByDropDownList.SelectedIndex = SearchByDropDownList.Items.IndexOf(SearchByDropDownList.Items.FindByValue("TagNumber"));
			}
				

			try
			{
				dbConnection = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoViewerConnectionString"]);
				SqlCommand cmd = dbConnection.CreateCommand();

				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = _database + ".dbo.SearchEquipmentAtLocationCode";
				cmd.Parameters.Clear();
				cmd.Parameters.Add("@SearchFor",SqlDbType.VarChar,20).Value = SearchByDropDownList.SelectedItem.Value;
				cmd.Parameters.Add("@SearchTerm", SqlDbType.VarChar, 100).Value = searchFor;
				// An absent or empty LocationCode is sent as DBNull.
				cmd.Parameters.Add("@LocationCode", SqlDbType.VarChar, 50).Value = (Request.QueryString["LocationCode"] != null && Request.QueryString["LocationCode"] != string.Empty) ? (object)Request.QueryString["LocationCode"] : DBNull.Value;
				
				if(dbConnection.State==ConnectionState.Closed)
					dbConnection.Open();

				dr = cmd.ExecuteReader();
				
				SearchResultsRepeater.DataSource = dr;
				SearchResultsRepeater.DataBind();

				SearchResultsRepeater.Visible = SearchResultsRepeater.Items.Count != 0;
				NoMatchesPlaceHolder.Visible = SearchResultsRepeater.Items.Count == 0; 
			}
			finally
			{
				//Close the database objects
				if(dr != null)
					dr.Close();

				// Each search opens its own connection and closes it in finally, even when binding
				// throws.
				if(dbConnection != null)
					dbConnection.Close();
			}

		}

		/// <summary>
		/// Throws unless the bound item is an IDataRecord, as each row of a bound data reader is.
		/// </summary>
		protected string GetTagNumber(object data)
		{
			System.Data.IDataRecord record = data as System.Data.IDataRecord;

			if(record == null)
				throw new ApplicationException("Unable to convert parameter data to a IDataRecord");

			// A non-NULL LoanTransactionID gives the HTML-encoded tag as plain text. Otherwise the
			// tag is wrapped in an anchor whose id is "Equipment" plus the EquipmentID, so
			// EquipmentID 42 with tag A12345 gives <a id="Equipment42" href="#">A12345</a>. An
			// empty tag shows "no tag" in either case.
			if(!Convert.IsDBNull(record["LoanTransactionID"]))
				return Convert.ToString(record["TagNumber"])==string.Empty?"no tag":HttpUtility.HtmlEncode(Convert.ToString(record["TagNumber"]));
			else
				return "<a id=\"Equipment"+Convert.ToString(record["EquipmentID"])+"\" href=\"#\">"+(Convert.ToString(record["TagNumber"])==string.Empty?"no tag":HttpUtility.HtmlEncode(Convert.ToString(record["TagNumber"])))+"</a>";

		}		
	}
}
