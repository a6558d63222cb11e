/*
 * Sends a survey's responses to the browser as an HTML table, labelled as an Excel attachment.
 * This happens only when the survey ID is an integer and the user passes the admin check;
 * otherwise the request is simply ended.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.Survey
{
    public class DownloadSurvey : SurveyUserControl
    {

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // IsUserAdminOfSurvey(int) passes site administrators outright. For anyone else it
            // looks for the ID among the surveys GetSurveysForAdmin returns for the user.
            if (Utility.IsInt(Request.QueryString["surveyid"]) && IsUserAdminOfSurvey(Utility.GetInt(Request.QueryString["surveyid"])))
            {
                Response.ContentType = "application/vnd.ms-excel";
                Response.Charset = "";
                string surveyName;
                Response.Write(
                    GetSurveyData(Utility.GetInt(Request.QueryString["surveyid"]), this.LanraZoPage.ModuleID, false, false, out surveyName));
                // Slashes in the short date are replaced with dashes to keep them out of the file
                // name.
                Response.AddHeader("Content-Disposition", "attachment; filename=" + surveyName + 
                    " (" + DateTime.Now.ToShortDateString().Replace("/", "-") + ").xls");
                // Ending here stops the page from adding control markup after the table.
                Response.End();
            }
            else 
                // invalid survey ID, or not an administrator of the survey, just stop processing
                Response.End();
        }
    }
}
