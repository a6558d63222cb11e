/*
 * On each postback, looks up the cost centre code for the bureau and office chosen in two lists,
 * using the output parameter of a stored procedure. A found code goes into a hidden field; a NULL
 * result shows the no-code placeholder instead.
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
public class SelectCostCenterCodeDialog : Page
{
    private string _database = ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
    protected PlaceHolder NoCostCenterCodePlaceHolder;
    protected DropDownList BureauDropDownList;
    protected DropDownList OfficeDropDownList;
    protected HtmlInputHidden CostCenterCodeHiddenValue;
    protected Button SubmitButton;
    protected Button CancelButton;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        if (!IsPostBack) return;

        LookupCostCenterCode();
    }

    private void LookupCostCenterCode()
    {
        SqlConnection conn = null;
        try
        {
            // The dialog opens its own connection from the viewer connection string and closes it
            // in finally, whether the call succeeds or fails.
            conn = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoViewerConnectionString"]);
            SqlCommand cmd = conn.CreateCommand();

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = _database + ".dbo.GetCostCenterCode";
            cmd.Parameters.Clear();
            // Output-only parameter of up to five characters; the procedure fills it, and its
            // value can be read once ExecuteNonQuery returns.
            SqlParameter prmCostCenterCode = cmd.Parameters.Add("@CostCenterCode", SqlDbType.VarChar, 5);
            prmCostCenterCode.Direction = ParameterDirection.Output;
            cmd.Parameters.Add("@Bureau", SqlDbType.VarChar, 18).Value = BureauDropDownList.SelectedItem.Value;
            cmd.Parameters.Add("@Office", SqlDbType.VarChar, 31).Value = OfficeDropDownList.SelectedItem.Value;
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            cmd.ExecuteNonQuery();

            // The placeholder is only ever made visible here, never hidden again, and the hidden
            // field keeps its posted value when no code is found.
            if (Convert.IsDBNull(prmCostCenterCode.Value)) NoCostCenterCodePlaceHolder.Visible = true;
            else CostCenterCodeHiddenValue.Value = (string)prmCostCenterCode.Value;
        }
        finally
        {
            if (conn != null) conn.Close();
        }
    }
}
}
