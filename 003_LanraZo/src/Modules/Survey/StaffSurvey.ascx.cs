/*
 * Binds three survey answers to their controls. On the first request of an edit, the stored
 * answers are loaded into the controls; Submit adds the answers and saves them; Cancel only
 * redirects, and Delete deletes and then redirects. Whether the ResponseID in the query string is
 * an integer decides each redirect target.
 */
namespace LanraZo.Modules.Survey
{
	using System;
	using System.Web.UI.WebControls;

	/// <summary>
	/// The staff survey: each question is answered in the control of its name.  An administrator of
	/// the survey opens a response with ResponseID to change or delete it.
	/// </summary>
	public class StaffSurvey : SurveyUserControl
	{
		protected TextBox Office;
		protected RadioButtonList Satisfaction;
		protected TextBox Suggestions;
		protected PlaceHolder NotSavedPlaceHolder;
		protected Button SubmitButton;
		protected Button CancelButton;
		protected Button DeleteButton;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			SubmitButton.Click += new EventHandler(SubmitButton_Click);
			CancelButton.Click += new EventHandler(CancelButton_Click);
			DeleteButton.Click += new EventHandler(DeleteButton_Click);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Answers load only on the first request, so posted-back values are not overwritten,
			// and only when LoadAnswers reports that it found the response.
			if (!IsPostBack && IsEditingResponse && LoadAnswers(Utility.GetInt(Request.QueryString["ResponseID"])))
			{
				Office.Text = GetAnswer("Office");
				Satisfaction.SelectedValue = GetAnswer("Satisfaction");
				Suggestions.Text = GetAnswer("Suggestions");
			}
		}

		private bool IsEditingResponse
		{
			get { return Utility.IsInt(Request.QueryString["ResponseID"]); }
		}

		private void SubmitButton_Click(object sender, EventArgs e)
		{
			AddAnswer("Office", Office.Text.Trim());
			AddAnswer("Satisfaction", Satisfaction.SelectedValue);
			AddAnswer("Suggestions", Suggestions.Text.Trim());
			// A failed save shows the placeholder and stays on the page with the posted answers; a
			// successful save redirects according to the mode.
			NotSavedPlaceHolder.Visible = !SaveResponse();
			if (NotSavedPlaceHolder.Visible)
				return;
			if (IsEditingResponse)
				RedirectToSummaryPage();
			else
				RedirectToConfirmationPage();
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			if (IsEditingResponse)
				RedirectToSummaryPage();
			else
				RedirectToCancellationPage();
		}

		private void DeleteButton_Click(object sender, EventArgs e)
		{
			DeleteResponse();
			RedirectToSummaryPage();
		}
	}
}
