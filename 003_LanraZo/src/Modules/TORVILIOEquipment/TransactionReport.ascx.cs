/*
 * Lists the transactions for one location code in a chosen month and year. On the first request
 * OnLoad only preselects the current year and month; on postback it validates the first day of
 * that month, runs the AllTransactionsInLocationCodeInMonth procedure and binds the reader to
 * TransactionsRepeater, showing NoTransactionsPlaceHolder instead when no rows come back.
 * GetTransactionTypeHTML turns a bound record into a link chosen by its transaction type.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace LanraZo.Modules.TORVILIOEquipment
{
	public class TransactionReport : LanraZoBaseUserControl
	{
		protected System.Web.UI.WebControls.TextBox LocationCodeTextBox;
		/// <summary>
		/// The location code sent to the procedure is read from this hidden input, not from
		/// LocationCodeTextBox.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden LocationCodeHiddenValue;
		protected System.Web.UI.WebControls.TextBox YearTextBox;
		protected System.Web.UI.WebControls.DropDownList MonthDropDownList;
		protected System.Web.UI.WebControls.Button GetTransactionsButton;
		protected System.Web.UI.WebControls.PlaceHolder NoTransactionsPlaceHolder;
		protected System.Web.UI.WebControls.Repeater TransactionsRepeater;
		private string _database = System.Configuration.ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];

		#region -= Event Handlers =-
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			if ( ! IsPostBack)
			{
				YearTextBox.Text = DateTime.Now.Year.ToString();
				// FindByValue expects the month number as the item value, such as "3" for March;
				// if none matches, IndexOf returns -1 and nothing is selected.
				MonthDropDownList.SelectedIndex = MonthDropDownList.Items.IndexOf(MonthDropDownList.Items.FindByValue(DateTime.Now.Month.ToString()));
			}
			else
			{
				// Builds a month/day/year string for the first of the month; when it is not a
				// valid SQL date the handler returns without querying.
				if ( ! Utility.IsSqlDate(MonthDropDownList.SelectedItem.Value + "/1/" + YearTextBox.Text.Trim()))
					return;

				SqlDataReader reader = null;

				try
				{
					SqlCommand command = DatabaseConnection.CreateCommand();

					command.CommandType = CommandType.StoredProcedure;
					command.CommandText = _database + ".dbo.AllTransactionsInLocationCodeInMonth";
					command.Parameters.Clear();
					command.Parameters.Add("@LocationCode", SqlDbType.NVarChar, 50).Value = LocationCodeHiddenValue.Value;
					// InvariantCulture parses the same string month first, matching the check
					// above.
					command.Parameters.Add("@Date", SqlDbType.DateTime).Value = Convert.ToDateTime(MonthDropDownList.SelectedItem.Value + "/1/" + YearTextBox.Text.Trim(), System.Globalization.CultureInfo.InvariantCulture);

					if (DatabaseConnection.State == ConnectionState.Closed)
						DatabaseConnection.Open();

					// CloseConnection makes closing the reader in finally also close the shared
					// connection.
					reader = command.ExecuteReader(CommandBehavior.CloseConnection);
					TransactionsRepeater.DataSource = reader;
					TransactionsRepeater.DataBind();

					TransactionsRepeater.Visible = (TransactionsRepeater.Items.Count != 0);
					NoTransactionsPlaceHolder.Visible = (TransactionsRepeater.Items.Count == 0);
				}
				finally
				{
					if (reader != null)
						reader.Close();
				}
			}
		}
		#endregion

		#region -= Utility =-
		/// <summary>
		/// Expects a bound record; items bound from a SqlDataReader implement IDataRecord. Add and
		/// Move both open MoveEquipment, Add with AddEquipment=true; query arguments join with
		/// &amp;amp; because the result is written into HTML, and any other type throws.
		/// </summary>
		protected string GetTransactionTypeHTML(object data)
		{
			IDataRecord row_Data = data as IDataRecord;

			if (row_Data == null)
				throw new ApplicationException("Unable to convert parameter data into a IDataRecord");

			switch((string) row_Data["TransactionType"])
			{
				case "Add":
					return "<a href=\"" + LanraZoPage.GetUrl("TORVILIOEquipment", "MoveEquipment") + "&amp;TransactionID=" + row_Data["TransactionID"] + "&amp;AddEquipment=true\">Add</a>";
				case "Loan":
					return "<a href=\"" + LanraZoPage.GetUrl("TORVILIOEquipment", "LoanEquipment") + "&amp;TransactionID=" + row_Data["TransactionID"] + "\">Loan</a>";
				case "Move":
					return "<a href=\"" + LanraZoPage.GetUrl("TORVILIOEquipment", "MoveEquipment") + "&amp;TransactionID=" + row_Data["TransactionID"] + "\">Move</a>";
				default:
					throw new ApplicationException((string) row_Data["TransactionType"] + " is not a valid transaction type");
			}
		}
		#endregion
	}
}
