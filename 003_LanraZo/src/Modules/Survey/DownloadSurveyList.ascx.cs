/*
 * Shows a logged-in user one of two views. If the query string carries a SurveyID they administer,
 * they see that survey's summary table; otherwise they see the list of surveys they administer.
 * The summary comes from GetSurveyData, limited to summary questions and with an edit link on each
 * response. The list binds the GetSurveysForAdmin rows to a repeater and swaps in a no-surveys
 * placeholder when there are none. Anonymous users only get the page title.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.Survey
{
    public class DownloadSurveyList : SurveyUserControl
    {

        protected Repeater SurveyRepeater;
        protected PlaceHolder NoSurveysPlaceHolder;
        protected Literal ViewSurveyLiteral;
        protected PlaceHolder ViewSurveyPlaceHolder;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (LanraZoUser.IsLoggedIn)
            {
                // only authenticated users can view the list of surveys
                if (Utility.IsInt(Request.QueryString["SurveyID"]) && IsUserAdminOfSurvey(Utility.GetInt(Request.QueryString["SurveyID"])))
                    // view the responses to this survey, which the user administers
                    ShowSurveySummary();
                else
                {
                    // view the list of surveys the user is in charge of administrating
                    ShowSurveysForUser();
                    this.LanraZoPage.PageTitle = "My Surveys";
                }
            }
            else
                LanraZoPage.PageTitle = "My Surveys";
        }

        private void ShowSurveySummary()
        {
            string surveyName;
            ViewSurveyLiteral.Text =
                GetSurveyData(Utility.GetInt(Request.QueryString["SurveyID"]), this.LanraZoPage.ModuleID,
                              true, true, out surveyName);
            LanraZoPage.PageTitle = surveyName + " Summary";
            ViewSurveyPlaceHolder.Visible = true;
        }

        private void ShowSurveysForUser()
        {
            SqlConnection connection = null;
            SqlDataReader dr = null;
            try
            {
                connection = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoSurveyConnectionString"]);
                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "dbo.GetSurveysForAdmin";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = LanraZoUser.UserID;

                if (connection.State == ConnectionState.Closed)
                    connection.Open();
                dr = cmd.ExecuteReader();

                SurveyRepeater.DataSource = dr;
                SurveyRepeater.DataBind();
            }
            finally
            {
                if (dr != null) dr.Close();
                if (connection != null) connection.Close();
            }

            // Binding copies the rows into repeater items while the reader is still open. Because
            // of that, Items.Count still holds after the finally block has closed the reader and
            // then the connection.
            SurveyRepeater.Visible = SurveyRepeater.Items.Count > 0;
            NoSurveysPlaceHolder.Visible = SurveyRepeater.Items.Count == 0;
        }
    }
}
