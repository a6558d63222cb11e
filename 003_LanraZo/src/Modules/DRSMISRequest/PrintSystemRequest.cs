/*
 * Serves a second PDF form, filled from GetSystemRequestPDFInformation in the configured equipment
 * database for the RequestID in the query string. The steps match PrintRequest: open the template,
 * fill fields from the first row of a single result set, and close the reader and connection. It
 * then copies the form to memory and writes its bytes as the whole response.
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
public class PrintSystemRequest : Page
{
    private const short FloatData = -997;
    private const short LeaveFormFieldsEditable = -998;

    private string _database = ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        AlnoNo.APToolkit objAP = new AlnoNo.APToolkit();
        objAP.OpenInputFile(Server.MapPath("Forms/IL444-4015.pdf"));
        objAP.OpenOutputFile("MEMORY");

        SqlConnection conn = null;
        SqlDataReader rd = null;
        try
        {
            conn = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoViewerConnectionString"]);
            SqlCommand cmd = conn.CreateCommand();

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = _database + ".dbo.GetSystemRequestPDFInformation";
            cmd.Parameters.Clear();
            // The query-string key is RequestID, while the procedure parameter is
            // @SystemRequestID. A missing value becomes 0, and non-numeric text throws.
            cmd.Parameters.Add("@SystemRequestID", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["RequestID"]);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            rd = cmd.ExecuteReader();

            if (rd.Read())
            {
                // Dates print with the server culture's short date pattern; a NULL gives empty
                // text.
                objAP.SetFormFieldData("date", Convert.IsDBNull(rd["EntryDate"]) ? string.Empty : Convert.ToDateTime(rd["EntryDate"]).ToShortDateString(), FloatData);
                // This field gets a fixed text rather than data from the reader.
                objAP.SetFormFieldData("ccs", "Jordan Ellery", FloatData);
                objAP.SetFormFieldData("user #", Convert.ToString(rd["SystemRequestID"]), FloatData);
                objAP.SetFormFieldData("requestor", (string)rd["RequesterName"], FloatData);
                // Convert.ToString makes a NULL division empty text. The direct string casts on
                // requester name, title, description and contact name need non-NULL values.
                objAP.SetFormFieldData("office/division", Convert.ToString(rd["RequesterDivision"]), FloatData);
                objAP.SetFormFieldData("requestor phone", Convert.IsDBNull(rd["RequesterPhone"]) ? string.Empty : ConvertPhoneNumber((string)rd["RequesterPhone"]), FloatData);
                objAP.SetFormFieldData("request title", (string)rd["RequestTitle"], FloatData);
                objAP.SetFormFieldData("request description", (string)rd["RequestDescription"], FloatData);
                objAP.SetFormFieldData("completion date", Convert.IsDBNull(rd["RequestedCompletionDate"]) ? string.Empty : Convert.ToDateTime(rd["RequestedCompletionDate"]).ToShortDateString(), FloatData);
                objAP.SetFormFieldData("requestor contact", (string)rd["ContactName"], FloatData);
                objAP.SetFormFieldData("contact phone", Convert.IsDBNull(rd["ContactPhone"]) ? string.Empty : ConvertPhoneNumber((string)rd["ContactPhone"]), FloatData);
                objAP.SetFormFieldData("contact fax", Convert.IsDBNull(rd["ContactFax"]) ? string.Empty : ConvertPhoneNumber((string)rd["ContactFax"]), FloatData);

                // Maps the three known request types to the form's option values. Any other type
                // leaves the field unset, and a NULL type throws on the cast.
                if ((string)rd["SystemRequestType"] == "One-time Request")
                    objAP.SetFormFieldData("request type", "one time request", FloatData);
                else if ((string)rd["SystemRequestType"] == "Problem Resolution")
                    objAP.SetFormFieldData("request type", "problem", FloatData);
                else if ((string)rd["SystemRequestType"] == "Regularly Scheduled Production")
                    objAP.SetFormFieldData("request type", "regular production", FloatData);
            }
        }
        finally
        {
            if (rd != null) rd.Close();
            if (conn != null) conn.Close();
        }

        // Same order as in PrintRequest: set the flatten option, copy the form, close both files,
        // then read BinaryImage.
        objAP.FlattenRemainingFormFields = LeaveFormFieldsEditable;
        objAP.CopyForm(0, 0);
        objAP.CloseInputFile();
        objAP.CloseOutputFile();

        Response.ContentType = "application/pdf";
        Response.Charset = "";
        Response.BinaryWrite((byte[])objAP.BinaryImage());
        Response.End();
    }

    /// <summary>
    /// Same formatting as in PrintRequest; for example, "555-1234" has only seven digits and comes
    /// back as "5551234".
    /// </summary>
    private string ConvertPhoneNumber(string phoneNumber)
    {
        string justDigits = Regex.Replace(phoneNumber, @"\D", string.Empty, RegexOptions.Compiled);
        if (justDigits.Length < 10) return justDigits;
        return "(" + justDigits.Substring(0, 3) + ") " + justDigits.Substring(3, 3) + "-" + justDigits.Substring(6);
    }
}
}
