/*
 * Serves a filled request form as a PDF. On load it opens the form template with the toolkit and
 * runs GetRequestPDFInformation in the configured equipment database for the RequestID in the
 * query string. It walks three result sets in order: the request's header fields, its request
 * types as checkboxes, and its numbered item lines. After the reader and connection close, the
 * form is copied to an in-memory output whose bytes become the whole response. ConvertPhoneNumber
 * formats every phone field.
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
public class PrintRequest : Page
{
    /// <summary>
    /// Passed as the last argument of every SetFormFieldData call; the toolkit defines what the
    /// value means.
    /// </summary>
    private const short FloatData = -997;
    /// <summary>
    /// Assigned to FlattenRemainingFormFields before CopyForm; the toolkit defines what the value
    /// means.
    /// </summary>
    private const short LeaveFormFieldsEditable = -998;

    /// <summary>
    /// The database name is prefixed to the procedure name, so the call becomes
    /// "&lt;name&gt;.dbo.GetRequestPDFInformation" over the viewer connection string.
    /// </summary>
    private string _database = ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        AlnoNo.APToolkit objAP = new AlnoNo.APToolkit();
        // The relative template path is resolved by Server.MapPath against the current request's
        // folder.
        objAP.OpenInputFile(Server.MapPath("Forms/IL444-4144.pdf"));
        // The "MEMORY" output goes with BinaryImage at the end, which supplies the bytes sent to
        // the browser.
        objAP.OpenOutputFile("MEMORY");

        SqlConnection conn = null;
        SqlDataReader rd = null;
        try
        {
            conn = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoViewerConnectionString"]);
            SqlCommand cmd = conn.CreateCommand();

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = _database + ".dbo.GetRequestPDFInformation";
            cmd.Parameters.Clear();
            // Convert.ToInt32 turns a missing RequestID into 0, and non-numeric text throws
            // FormatException before any PDF is written.
            cmd.Parameters.Add("@RequestID", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["RequestID"]);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            rd = cmd.ExecuteReader();

            // Only the first row of the first result set fills the header fields. With no row they
            // stay as the template has them, and the later result sets are still read.
            if (rd.Read())
            {
                // Shows the raw query-string value in parentheses; for example, RequestID=42 shows
                // "(42)".
                objAP.SetFormFieldData("RequestID", "(" + Request.QueryString["RequestID"] + ")", FloatData);
                // Columns cast straight to string, as here, must not be NULL. Nullable columns go
                // through the IsDBNull checks and become empty text.
                objAP.SetFormFieldData("requesterUserName", (string)rd["RequesterUserName"], FloatData);
                objAP.SetFormFieldData("requesterName", (string)rd["RequesterName"], FloatData);
                objAP.SetFormFieldData("requesterDivision", Convert.IsDBNull(rd["RequesterDivision"]) ? string.Empty : Convert.ToString(rd["RequesterDivision"]), FloatData);
                // The office fields on this form are always left blank.
                objAP.SetFormFieldData("requesterOffice", string.Empty, FloatData);
                objAP.SetFormFieldData("requesterSection", Convert.IsDBNull(rd["RequesterSection"]) ? string.Empty : Convert.ToString(rd["RequesterSection"]), FloatData);
                objAP.SetFormFieldData("requesterAddress", Convert.IsDBNull(rd["RequesterAddress"]) ? string.Empty : Convert.ToString(rd["RequesterAddress"]), FloatData);
                // City and zip are joined with a space, e.g. "Springfield 62701". When both are
                // NULL the field gets a single space.
                objAP.SetFormFieldData("requesterCity", (Convert.IsDBNull(rd["RequesterCity"]) ? string.Empty : Convert.ToString(rd["RequesterCity"])) + " " + (Convert.IsDBNull(rd["RequesterZipCode"]) ? string.Empty : Convert.ToString(rd["RequesterZipCode"])), FloatData);
                objAP.SetFormFieldData("requesterPhone", Convert.IsDBNull(rd["RequesterPhone"]) ? string.Empty : ConvertPhoneNumber((string)rd["RequesterPhone"]), FloatData);
                objAP.SetFormFieldData("contactUserName", (string)rd["ContactUserName"], FloatData);
                objAP.SetFormFieldData("contactName", (string)rd["ContactName"], FloatData);
                objAP.SetFormFieldData("contactAddress", Convert.IsDBNull(rd["ContactAddress"]) ? string.Empty : Convert.ToString(rd["ContactAddress"]), FloatData);
                objAP.SetFormFieldData("contactCity", (Convert.IsDBNull(rd["ContactCity"]) ? string.Empty : Convert.ToString(rd["ContactCity"])) + " " + (Convert.IsDBNull(rd["ContactZipCode"]) ? string.Empty : Convert.ToString(rd["ContactZipCode"])), FloatData);
                objAP.SetFormFieldData("contactPhone", Convert.IsDBNull(rd["ContactPhone"]) ? string.Empty : ConvertPhoneNumber((string)rd["ContactPhone"]), FloatData);
                objAP.SetFormFieldData("recipientName", (string)rd["RecipientName"], FloatData);
                objAP.SetFormFieldData("recipientDivision", Convert.IsDBNull(rd["RecipientDivision"]) ? string.Empty : Convert.ToString(rd["RecipientDivision"]), FloatData);
                objAP.SetFormFieldData("recipientOffice", string.Empty, FloatData);
                objAP.SetFormFieldData("recipientBureau", Convert.IsDBNull(rd["RecipientBureau"]) ? string.Empty : Convert.ToString(rd["RecipientBureau"]), FloatData);
                objAP.SetFormFieldData("recipientSection", Convert.IsDBNull(rd["RecipientSection"]) ? string.Empty : Convert.ToString(rd["RecipientSection"]), FloatData);
                objAP.SetFormFieldData("costCenter", Convert.IsDBNull(rd["CostCenterCode"]) ? string.Empty : Convert.ToString(rd["CostCenterCode"]), FloatData);
                objAP.SetFormFieldData("recipientAddress", Convert.IsDBNull(rd["RecipientAddress"]) ? string.Empty : Convert.ToString(rd["RecipientAddress"]), FloatData);
                objAP.SetFormFieldData("recipientCity", (Convert.IsDBNull(rd["RecipientCity"]) ? string.Empty : Convert.ToString(rd["RecipientCity"])) + " " + (Convert.IsDBNull(rd["RecipientZipCode"]) ? string.Empty : Convert.ToString(rd["RecipientZipCode"])), FloatData);
                objAP.SetFormFieldData("recipientPhone", Convert.IsDBNull(rd["RecipientPhone"]) ? string.Empty : ConvertPhoneNumber((string)rd["RecipientPhone"]), FloatData);
                objAP.SetFormFieldData("recipientLocationCode", Convert.IsDBNull(rd["RecipientLocationCode"]) ? string.Empty : Convert.ToString(rd["RecipientLocationCode"]), FloatData);
                objAP.SetFormFieldData("recipientProject", Convert.IsDBNull(rd["RecipientProjectProgram"]) ? string.Empty : Convert.ToString(rd["RecipientProjectProgram"]), FloatData);
                objAP.SetFormFieldData("recipientUserId", Convert.IsDBNull(rd["RecipientUserName"]) ? string.Empty : Convert.ToString(rd["RecipientUserName"]), FloatData);
                objAP.SetFormFieldData("recipientCpuTag", Convert.IsDBNull(rd["RecipientCPUTag"]) ? string.Empty : Convert.ToString(rd["RecipientCPUTag"]), FloatData);
                // Printed with the server culture's default number format; for example, 1500.5
                // shows as "1500.5" where the decimal separator is a point.
                objAP.SetFormFieldData("estimatedCost", Convert.IsDBNull(rd["EstimatedCost"]) ? string.Empty : Convert.ToDouble(rd["EstimatedCost"]).ToString(), FloatData);
                objAP.SetFormFieldData("carsCode", Convert.IsDBNull(rd["CARSAppropriationCode"]) ? string.Empty : Convert.ToString(rd["CARSAppropriationCode"]), FloatData);
                objAP.SetFormFieldData("fundingSource", Convert.IsDBNull(rd["FundingSource"]) ? string.Empty : Convert.ToString(rd["FundingSource"]), FloatData);
                string sFY = string.Empty;
                // Drops the first two characters of each year, so state year 2007 and grant year
                // 2008 give "07 (GFY08)". Each value needs at least two characters.
                if (!Convert.IsDBNull(rd["StateFiscalYear"])) sFY += Convert.ToString(rd["StateFiscalYear"]).Substring(2);
                if (!Convert.IsDBNull(rd["GrantFiscalYear"])) sFY += " (GFY" + Convert.ToString(rd["GrantFiscalYear"]).Substring(2) + ")";
                objAP.SetFormFieldData("sfy", sFY, FloatData);
                // Convert.ToString turns a NULL (DBNull) into empty text, so these two fields need
                // no IsDBNull check.
                objAP.SetFormFieldData("org", Convert.ToString(rd["Organization"]), FloatData);
                objAP.SetFormFieldData("subProgram", Convert.ToString(rd["SubProgram"]), FloatData);
                objAP.SetFormFieldData("narrativeDescription", Convert.IsDBNull(rd["RequestDescription"]) ? string.Empty : Convert.ToString(rd["RequestDescription"]), FloatData);
                objAP.SetFormFieldData("justification", Convert.IsDBNull(rd["Justification"]) ? string.Empty : Convert.ToString(rd["Justification"]), FloatData);
                objAP.SetFormFieldData("approvalName", string.Empty, FloatData);
                objAP.SetFormFieldData("approvalNameTitle", string.Empty, FloatData);
            }

            // Second result set: each RequestType row ticks its checkbox with "Yes". Types not
            // listed in the switch are ignored, and a repeated type just sets the same box again.
            rd.NextResult();

            while (rd.Read())
            {
                var type = (string)rd["RequestType"];
                switch (type)
                {
                    case "Voice Line": objAP.SetFormFieldData("tVoiceLine", "Yes", FloatData); break;
                    case "Phone Jack": objAP.SetFormFieldData("tPhoneJack", "Yes", FloatData); break;
                    case "Phone Set": objAP.SetFormFieldData("tPhoneSet", "Yes", FloatData); break;
                    case "Voice Mail": objAP.SetFormFieldData("tVoiceMail", "Yes", FloatData); break;
                    case "Fax Line": objAP.SetFormFieldData("tFaxLine", "Yes", FloatData); break;
                    case "LAN Jack": objAP.SetFormFieldData("tLanJack", "Yes", FloatData); break;
                    case "Telecom Removal": objAP.SetFormFieldData("tRemoval", "Yes", FloatData); break;
                    case "Telecom Relocation": objAP.SetFormFieldData("tRelocation", "Yes", FloatData); break;
                    case "Pager": objAP.SetFormFieldData("tPager", "Yes", FloatData); break;
                    case "Cell Phone": objAP.SetFormFieldData("tCellPhone", "Yes", FloatData); break;
                    case "Credit Card": objAP.SetFormFieldData("tCreditCard", "Yes", FloatData); break;
                    case "Telecom Other": objAP.SetFormFieldData("tOther", "Yes", FloatData); break;
                    case "Hardware": objAP.SetFormFieldData("dHardware", "Yes", FloatData); break;
                    case "Software": objAP.SetFormFieldData("dSoftware", "Yes", FloatData); break;
                    case "Installation": objAP.SetFormFieldData("dInstallation", "Yes", FloatData); break;
                    case "Data Processing Relocation": objAP.SetFormFieldData("dRelocation", "Yes", FloatData); break;
                    case "Data Processing Removal": objAP.SetFormFieldData("dRemoval", "Yes", FloatData); break;
                    case "RLN": objAP.SetFormFieldData("dRemoteLanAccess", "Yes", FloatData); break;
                    case "Internet": objAP.SetFormFieldData("dInternet", "Yes", FloatData); break;
                    case "Data Processing Other": objAP.SetFormFieldData("dOther", "Yes", FloatData); break;
                }
            }

            // Third result set: item lines are numbered from 1 in row order, so the third row
            // fills requestItem3 and requestQty3.
            rd.NextResult();

            int iCount = 0;
            while (rd.Read())
            {
                // With a category the line reads "Printer (Laser)", or just "Printer" when
                // SubCategoryType is empty; SubCategoryType must be non-NULL for its cast. Without
                // a category, RequestItemName is used instead.
                if (!Convert.IsDBNull(rd["CategoryType"]))
                    objAP.SetFormFieldData("requestItem" + (iCount + 1), (string)rd["CategoryType"] + ((string)rd["SubCategoryType"] == string.Empty ? string.Empty : " (" + (string)rd["SubCategoryType"] + ")"), FloatData);
                else
                    objAP.SetFormFieldData("requestItem" + (iCount + 1), (string)rd["RequestItemName"], FloatData);
                objAP.SetFormFieldData("requestQty" + (iCount + 1), Convert.ToString(rd["Quantity"]), FloatData);
                iCount++;
            }
        }
        finally
        {
            // The reader closes before its connection. On any exception both still close, and the
            // PDF steps below are skipped.
            if (rd != null) rd.Close();
            if (conn != null) conn.Close();
        }

        // Fields are filled first, then the flatten option is set, the form copied, and both files
        // closed before BinaryImage is read.
        objAP.FlattenRemainingFormFields = LeaveFormFieldsEditable;
        objAP.CopyForm(0, 0);
        objAP.CloseInputFile();
        objAP.CloseOutputFile();

        // An empty Charset keeps a charset from being appended to the PDF content type.
        Response.ContentType = "application/pdf";
        Response.Charset = "";
        Response.BinaryWrite((byte[])objAP.BinaryImage());
        // Response.End ends the request here, so no page markup follows the PDF bytes.
        Response.End();
    }

    /// <summary>
    /// Keeps only the digits. Fewer than 10 are returned bare; otherwise the first six are grouped
    /// and everything after them goes at the end, so "217.555.0142 x9" becomes "(217) 555-01429".
    /// </summary>
    private string ConvertPhoneNumber(string phoneNumber)
    {
        string justDigits = Regex.Replace(phoneNumber, @"\D", string.Empty, RegexOptions.Compiled);
        if (justDigits.Length < 10) return justDigits;
        return "(" + justDigits.Substring(0, 3) + ") " + justDigits.Substring(3, 3) + "-" + justDigits.Substring(6);
    }
}
}
