using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.Survey
{
    /// <summary>
    /// This class is inherited by all survey modules
    /// </summary>
    public class SurveyUserControl : LanraZoBaseUserControl
    {
        private NameValueCollection _answerNameValueCollection = new NameValueCollection();

        /// <summary>
        /// Checks when initializing whether the URL has a response ID, in which case the user must be an
        /// administrator of the survey or is sent to the cancellation page. The delete button is only shown
        /// when a response ID is given.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Utility.IsInt(Request.QueryString["ResponseID"]) && !IsUserAdminOfSurvey())
                RedirectToCancellationPage();
            Control deleteButton = FindControl("DeleteButton");
            if (deleteButton != null)
                deleteButton.Visible = Utility.IsInt(Request.QueryString["ResponseID"]);
        }
        /// <summary>
        /// Checks to see if the current user is either a site administrator or apart of the survey admin group setup for
        /// this module.
        /// </summary>
        /// <returns></returns>
        public bool IsUserAdminOfSurvey()
        {
            bool isAdmin = true;
            
            return (LanraZoUser.IsInGroup(Utility.GetInt(LanraZoControlConfig.Settings["AdminGroupID"])) ||
                LanraZoUser.IsInGroup(LanraZoSiteConfig.GetGroupID("Content", "LanraZoAdmin")) == isAdmin);
        }
        /// <summary>
        /// Checks whether the current user is a site administrator or in the admin group that the database gives
        /// this survey.
        /// </summary>
        public bool IsUserAdminOfSurvey(int surveyID)
        {
            if (LanraZoUser.IsInGroup(LanraZoSiteConfig.GetGroupID("Content", "LanraZoAdmin")))
                return true;

            SqlConnection connection = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoSurveyConnectionString"]);
            try
            {
                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "dbo.GetSurveysForAdmin";
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = LanraZoUser.UserID;
                connection.Open();
                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                    if (Convert.ToInt32(dr["SurveyID"]) == surveyID)
                        return true;
                return false;
            }
            finally
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Adds an answer to the answer collection of the survey your about to submit.
        /// </summary>
        /// <param name="question"></param>
        /// <param name="answer"></param>
        public void AddAnswer(string question, string answer)
        {
            _answerNameValueCollection.Add(question, answer.Length > 7500 ? answer.Substring(0, 7500) : answer);
        }
        /// <summary>
        /// Gets an answer to a question. This is rarely used.
        /// </summary>
        /// <param name="question"></param>
        /// <returns></returns>
        public string GetAnswer(string question)
        {
            return _answerNameValueCollection[question];
        }
        /// <summary>
        /// This method will package up the answer collection into XML to send to the database for storage.
        /// </summary>
        /// <returns></returns>
        public bool SaveResponse()
        {
            SqlConnection connection = null;
            bool success = false;

            try
            {
                connection = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoSurveyConnectionString"]);
                SqlCommand cmd = connection.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "dbo.SaveSurveyResponse";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@SurveyID", SqlDbType.Int).Value = Utility.GetInt(LanraZoPage.TypeID);
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = LanraZoUser.IsLoggedIn ? (object)LanraZoUser.UserID : DBNull.Value;
                cmd.Parameters.Add("@ResponseID", SqlDbType.Int).Value = Utility.GetInt(System.Web.HttpContext.Current.Request.QueryString["ResponseID"], DBNull.Value);

                // Convert answers to XML data.
                StringBuilder answers = new StringBuilder();
                answers.Append("<root>");
                for (int i = 0; i < _answerNameValueCollection.Count; i++)
                    answers.Append(String.Format("<answer question=\"{0}\" answer=\"{1}\" />", Server.HtmlEncode(_answerNameValueCollection.Keys[i]), Server.HtmlEncode(_answerNameValueCollection[i])));
                answers.Append("</root>");
                cmd.Parameters.Add("@ResponseXML", SqlDbType.NText).Value = answers.ToString();

                // Open connection and save response
                if (connection.State == ConnectionState.Closed)
                    connection.Open();
                cmd.ExecuteNonQuery();

                success = true;
            }
            catch (Exception)
            {
                // ignore errors; success is default to false
            }
            finally
            {
                if (connection != null) connection.Close();
            }

            return success;
        }

        public bool DeleteResponse()
        {
            SqlConnection connection = null;
            bool success = false;

            try
            {
                connection = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoSurveyConnectionString"]);
                SqlCommand cmd = connection.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "dbo.DeleteSurveyResponse";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@ResponseID", SqlDbType.Int).Value = Utility.GetInt(System.Web.HttpContext.Current.Request.QueryString["ResponseID"], DBNull.Value);
                cmd.Parameters.Add("@SurveyID", SqlDbType.Int).Value = LanraZoPage.TypeID;

                // Open connection and delete response
                if (connection.State == ConnectionState.Closed)
                    connection.Open();
                cmd.ExecuteNonQuery();

                success = true;
            }
            catch (Exception)
            {
                // ignore errors; success is default to false
            }
            finally
            {
                if (connection != null) connection.Close();
            }

            return success;
        }

        /// <summary>
        /// Redirects the user to the survey confirmation page.
        /// </summary>
        public void RedirectToConfirmationPage()
        {
            Response.Redirect("page.aspx?item=" + LanraZoControlConfig.Settings["ConfirmationItemID"]);
        }

        /// <summary>
        /// Redirects the user to the survey cancellation page.
        /// </summary>
        public void RedirectToCancellationPage()
        {
            Response.Redirect("page.aspx?item=" + LanraZoControlConfig.Settings["CancellationItemID"]);
        }

        /// <summary>
        /// Redirects the user to a list of all surveys they are assigned as an admins for.
        /// </summary>
        public void RedirectToSummaryPage()
        {
            Response.Redirect(LanraZoPage.GetUrl("Survey", "ListSurveys", false) + "&surveyid=" + LanraZoPage.TypeID);
        }

        /// <summary>
        /// Loads answers based on a response ID. This is used when editing responses.
        /// </summary>
        /// <param name="responseID"></param>
        /// <returns></returns>
        public bool LoadAnswers(int responseID)
        {
            SqlConnection conn = null;
            SqlDataReader dr = null;
            bool success = false;

            try
            {
                conn = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoSurveyConnectionString"]);
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "dbo.GetSurveyResponse";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@ResponseID", SqlDbType.Int).Value = responseID;
                cmd.Parameters.Add("@SurveyID", SqlDbType.Int).Value = this.LanraZoPage.TypeID;

                if (conn.State == ConnectionState.Closed)
                    conn.Open();
                dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    this.AddAnswer(dr["QuestionName"].ToString(), dr["AnswerText"].ToString());
                    success = true;
                }
            }
            finally
            {
                if(conn != null)
                    conn.Close();
            }
            return success;
        }

        /// <summary>
        /// Gets all responses to the survey in the form of an HTML table.
        /// </summary>
        /// <param name="surveyID"></param>
        /// <param name="surveyModuleID"></param>
        /// <param name="showSummaryQuestionsOnly"></param>
        /// <param name="showEditLink"></param>
        /// <param name="surveyName"></param>
        /// <returns></returns>
        public string GetSurveyData(int surveyID, int surveyModuleID, bool showSummaryQuestionsOnly, 
            bool showEditLink, out string surveyName)
        {
            SqlConnection conn = null;
            SqlDataReader dr = null;
            StringBuilder htmlTable = new StringBuilder();
            HttpServerUtility serverUtility = HttpContext.Current.Server;

            try
            {
                // Setup SqlCommand
                conn = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoSurveyConnectionString"]);
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "dbo.GetSurveyData";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@SurveyID", SqlDbType.Int).Value = surveyID;
                cmd.Parameters.Add("@ShowSummaryQuestionsOnly", SqlDbType.Bit).Value = showSummaryQuestionsOnly;
                SqlParameter surveyParam = cmd.Parameters.Add("@SurveyName", SqlDbType.VarChar, 100);
                surveyParam.Direction = ParameterDirection.Output;

                // Open connection
                if (conn.State == ConnectionState.Closed)
                    conn.Open();
                dr = cmd.ExecuteReader();

                // Setup table and add header of questions
                htmlTable.Append("<table><thead><tr><th scope=\"col\">ID</th>");
                int questionCount = 0;
                while (dr.Read())
                {
                    htmlTable.Append("<th scope=\"col\">").Append(Server.HtmlEncode(dr["QuestionName"].ToString())).Append("</th>");
                    questionCount++;
                }
                htmlTable.Append("</tr></thead><tbody>");

                // Add answers
                int i = 0;
                dr.NextResult();
                while (dr.Read())
                {
                    if (i == 0)
                    {
                        htmlTable.Append("<tr>").Append("<th scope=\"row\">");
                        if (showEditLink)
                            htmlTable.Append("<a href=\"")
                                .Append("?module=").Append(surveyModuleID)
                                .Append("&amp;type=").Append(surveyID)
                                .Append("&amp;ResponseID=").Append(dr["ResponseID"].ToString())
                                .Append("\">").Append(dr["ResponseID"].ToString()).Append("</a>");
                        else
                            htmlTable.Append(dr["ResponseID"].ToString());
                        htmlTable.Append("</th>");
                    }

                    htmlTable.Append("<td>").Append(serverUtility.HtmlEncode(dr["AnswerText"].ToString())).Append("</td>");

                    i = ++i%questionCount;
                    if (i == 0)
                        htmlTable.Append("</tr>");
                }
                dr.Close();

                surveyName = surveyParam.Value.ToString();

                htmlTable.Append("</tbody></table>");
            }
            finally
            {
                if(dr != null)
                    dr.Close();
                if(conn != null)
                    conn.Close();
            }

            return htmlTable.ToString();
        }
    }
}
