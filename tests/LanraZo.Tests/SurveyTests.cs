/*
 * Runs the survey module's take, edit, list and download pages. All SQL goes through Query, which
 * passes "LanraZoSurvey" as the second argument to Database.Query. Responses come either from
 * posting the survey form as a user or from direct inserts. SQL then reads them back to check what
 * the pages saved or deleted. Only certain logged-in accounts get the Delete button, the filled-in
 * response, the summary rows and the download rows.
 */
using System;
using Xunit;

namespace LanraZo.Tests
{
	[Collection("Site")]
	public class SurveyTests
	{
		/// <summary>
		/// Survey type 10 of module 8. Tests append ResponseID to open an existing response.
		/// </summary>
		private const string StaffSurvey = "page.aspx?module=8&type=10";

		private static string Query(string sql)
		{
			return Database.Query(sql, "LanraZoSurvey");
		}

		[Fact]
		public void TakingTheSurveySavesTheAnswersAndGoesToTheConfirmationOrCancellationPage()
		{
			Browser pat = new Browser().LogIn("pat", "pat");
			pat.Get(StaffSurvey);
			// This account gets no Delete button.
			Assert.DoesNotContain("value=\"Delete\"", pat.Html);
			// The answers hold an ampersand and markup, so the check below shows they are stored
			// exactly as typed.
			pat.Post("SubmitButton", "Office", "Peoria & Decatur", "Satisfaction", "Unsatisfied", "Suggestions", "A <b>bigger</b> font");
			// Submitting redirects to item 70, and cancelling redirects to item 71.
			Assert.Equal("?item=70", pat.Location.Query);
			string responseID = Query("SELECT MAX(ResponseID) FROM Response WHERE UserID = 6");
			// GROUP_CONCAT joins the answers in question SortOrder with bars, giving the three
			// posted values in form order.
			Assert.Equal("Peoria & Decatur|Unsatisfied|A <b>bigger</b> font", Query("SELECT GROUP_CONCAT(a.AnswerText ORDER BY q.SortOrder SEPARATOR '|') FROM Answer a JOIN Question q ON q.QuestionID = a.QuestionID WHERE a.ResponseID = " + responseID));

			pat.Get(StaffSurvey);
			pat.Post("CancelButton");
			Assert.Equal("?item=71", pat.Location.Query);
		}

		[Fact]
		public void AnAdministratorChangesOrDeletesAResponseAndOthersAreSentAway()
		{
			// A response for survey 10 with three answers is inserted with no user. @r keeps its
			// id through the answer inserts, and the final SELECT returns it.
			string responseID = Query("INSERT INTO Response (SurveyID) VALUES (10); SET @r = LAST_INSERT_ID(); INSERT INTO Answer VALUES (@r, 1, 'Joliet'), (@r, 2, 'Satisfied'), (@r, 3, ''); SELECT @r;");
			Browser pat = new Browser().LogIn("pat", "pat");
			pat.Get(StaffSurvey + "&ResponseID=" + responseID);
			// This account is sent to item 71, the same place a cancel leads.
			Assert.Equal("?item=71", pat.Location.Query);

			Browser grace = new Browser().LogIn("grace", "grace");
			// The grace account sees the stored answer filled in and a Delete button. Saving
			// returns to the list page of survey 10.
			string response = grace.Get(StaffSurvey + "&ResponseID=" + responseID);
			Assert.Contains("value=\"Joliet\"", response);
			Assert.Contains("value=\"Delete\"", response);
			grace.Post("SubmitButton", "Office", "Joliet North");
			Assert.Equal("?module=8&type=1&item=1&surveyid=10", grace.Location.Query);
			Assert.Equal("Joliet North", Query("SELECT AnswerText FROM Answer WHERE QuestionID = 1 AND ResponseID = " + responseID));

			// The admin account also opens the response and sees the changed answer.
			Assert.Contains("value=\"Joliet North\"", new Browser().LogIn("admin", "admin").Get(StaffSurvey + "&ResponseID=" + responseID));
			grace.Get(StaffSurvey + "&ResponseID=" + responseID);
			grace.Post("DeleteButton");
			Assert.Equal("0", Query("SELECT COUNT(*) FROM Response WHERE ResponseID = " + responseID));
		}

		[Fact]
		public void DownloadSurveyListShowsAnAdministratorsSurveysAndTheSummaryOfOne()
		{
			Browser grace = new Browser().LogIn("grace", "grace");
			Assert.Contains(">Staff Survey</a>", grace.Get("page.aspx?module=8&type=1"));
			string summary = grace.Get("page.aspx?module=8&type=1&SurveyID=10");
			Assert.Contains("<th scope=\"col\">Satisfaction</th>", summary);
			// The summary leaves out the Suggestions column and links each response number to its
			// edit address.
			Assert.DoesNotContain("Suggestions", summary);
			Assert.Contains("<a href=\"?module=8&amp;type=10&amp;ResponseID=1\">1</a></th><td>Springfield Office</td>", summary);
			// This account gets a message on the list, and no response data even when it names the
			// survey.
			Assert.Contains("You administer no survey.", new Browser().LogIn("pat", "pat").Get("page.aspx?module=8&type=1"));
			Assert.DoesNotContain("Springfield Office", new Browser().LogIn("pat", "pat").Get("page.aspx?module=8&type=1&SurveyID=10"));
		}

		[Fact]
		public void DownloadSurveyWritesEveryAnswerAsASpreadsheet()
		{
			// Without a login the download holds no answer data.
			Assert.DoesNotContain("Springfield Office", new Browser().Get("page.aspx?module=8&type=2&surveyid=10"));
			Browser browser = new Browser().LogIn("grace", "grace");
			string sheet = browser.Get("page.aspx?module=8&type=2&surveyid=10");
			// The body is served as an Excel content type, with an attachment file name that
			// starts with the survey title.
			Assert.Equal("application/vnd.ms-excel", browser.Response.Content.Headers.ContentType.MediaType);
			Assert.StartsWith("attachment; filename=Staff Survey (", string.Join(",", browser.Response.Content.Headers.GetValues("Content-Disposition")));
			Assert.Contains("<th scope=\"row\">1</th><td>Springfield Office</td><td>Satisfied</td><td>More news, please.</td></tr>", sheet);
			// Each response is one row, and an empty answer gives an empty cell.
			Assert.Contains("<th scope=\"row\">2</th><td>Chicago Office</td><td>Very satisfied</td><td></td></tr>", sheet);
		}
	}
}
