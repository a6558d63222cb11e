/*
 * Searches requests through the SearchRequests procedure in the configured equipment database,
 * only on postback. It binds the rows to a repeater, or shows a no-matches placeholder instead. A
 * hidden user ID, when present, replaces the typed text as the search value and is cleared after
 * each search. isRequesterSearch and GetNarrativeText produce per-row text for the results: an
 * extra Status column and a shortened narrative.
 */
using System;
using System.Configuration;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Runtime;

namespace LanraZo.Modules.DRSMISRequest
{
public class SearchRequests : LanraZoBaseUserControl
{
    private string _database = ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
    protected DropDownList SearchByDropDownList;
    protected HtmlInputHidden UserIDHiddenValue;
    protected TextBox SearchForTextBox;
    protected PlaceHolder NoMatchesPlaceHolder;
    protected Repeater SearchResultsRepeater;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        if (!IsPostBack) return;

        PerformSearch();
    }

    private void PerformSearch()
    {
        // Nothing is searched without a search-by choice and non-blank text. The same holds when
        // searching by RequestID with text that is not an integer.
        if (SearchByDropDownList.SelectedItem.Value == string.Empty || SearchForTextBox.Text.Trim() == string.Empty ||
            (SearchByDropDownList.SelectedItem.Value == "RequestID" && !Utility.IsInt(SearchForTextBox.Text.Trim())))
            return;

        SqlDataReader rd = null;
        try
        {
            SqlCommand cmd = DatabaseConnection.CreateCommand();

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = _database + ".dbo.SearchRequests";
            cmd.Parameters.Clear();
            cmd.Parameters.Add("@SearchBy", SqlDbType.VarChar, 20).Value = SearchByDropDownList.SelectedItem.Value;
            // An integer in the hidden field wins over the typed text, whatever the search-by
            // choice.
            cmd.Parameters.Add("@SearchFor", SqlDbType.VarChar, 50).Value = Utility.IsInt(UserIDHiddenValue.Value) ? UserIDHiddenValue.Value : SearchForTextBox.Text.Trim();
            if (DatabaseConnection.State == ConnectionState.Closed)
                DatabaseConnection.Open();
            // With CloseConnection, closing the reader in finally also closes the shared
            // DatabaseConnection.
            rd = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            SearchResultsRepeater.DataSource = rd;
            SearchResultsRepeater.DataBind();

            // Exactly one of the repeater and the no-matches placeholder is shown.
            SearchResultsRepeater.Visible = (SearchResultsRepeater.Items.Count != 0);
            NoMatchesPlaceHolder.Visible = (SearchResultsRepeater.Items.Count == 0);
        }
        finally
        {
            if (rd != null) rd.Close();
        }

        // Cleared so the next search uses the typed text unless a user ID is set again. This is
        // skipped if the search throws.
        UserIDHiddenValue.Value = string.Empty;

    }

    /// <summary>
    /// Adds a Status column only for Requester searches: the header markup when element is
    /// "header", otherwise a cell with the row's Status. Other searches get empty text.
    /// </summary>
    public string isRequesterSearch(string element, object dataItem)
    {
        if (SearchByDropDownList.SelectedValue == "Requester")
        {
            if (element.Equals("header"))
                return "<th >Status</th>";
            else 
                return "<td>" + DataBinder.Eval(dataItem, "Status") + " </td>";
        }
        else
            return string.Empty;
    }

    /// <summary>
    /// Texts of 24 characters or fewer come back whole. Longer ones are cut at the last space at or
    /// before index 24 and get " ...", or are returned whole when there is no such space. For
    /// example, "Replace the broken printer in room 12" becomes "Replace the broken ...".
    /// </summary>
    protected string GetNarrativeText(string text)
    {
        int pos = text.Length > 24 ? text.LastIndexOf(" ", 24) : -1;
        if (pos == -1) return text;
        return text.Substring(0, pos) + (text.Length > 24 ? " ..." : "");
    }
}
}
