/*
 * Fills two text boxes with a request's narrative and justification.
 * GetRequestNarrativeAndJustification reads them from the configured equipment database for the
 * RequestID in the query string. This runs on every load, including postbacks.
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
public class RequestNarrativeAndJustification : Page
{
    private string _database = ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
    protected TextBox NarrativeTextBox;
    protected TextBox JustificationTextBox;

    /// <summary>
    /// Adds nothing beyond the base Page initialisation.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // Without an integer RequestID no query runs, and the boxes keep their existing text.
        if (!Utility.IsInt(Request.QueryString["RequestID"])) return;
        SqlConnection conn = null;
        SqlDataReader rd = null;
        try
        {
            conn = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoViewerConnectionString"]);
            SqlCommand cmd = conn.CreateCommand();

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = _database + ".dbo.GetRequestNarrativeAndJustification";
            cmd.Parameters.Clear();
            cmd.Parameters.Add("@RequestID", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["RequestID"]);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            rd = cmd.ExecuteReader();

            // Only the first row is used, and Convert.ToString gives empty text for NULL columns.
            // With no row, the boxes are unchanged.
            if (rd.Read())
            {
                NarrativeTextBox.Text = Convert.ToString(rd["RequestDescription"]);
                JustificationTextBox.Text = Convert.ToString(rd["Justification"]);
            }
        }
        finally
        {
            // The reader and connection close even if the query throws.
            if (rd != null) rd.Close();
            if (conn != null) conn.Close();
        }
    }
}
}
