/*
 * Builds a filled loan form PDF for the transaction whose id arrives in the TransactionID query
 * string, and streams it back as the response. It opens a blank form template and an in-memory
 * output, then makes one stored procedure call that returns two result sets. The first row of the
 * first set fills the header fields, and each row of the second set fills one numbered group of
 * item fields. Once the database objects are closed, the form is flattened and copied, both files
 * are closed, and the bytes from BinaryImage are written to the response.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using AlnoNo;

namespace LanraZo.Modules.TORVILIOEquipment
{
	public class PrintLoanTransaction: Page
	{
		/// <summary>
		/// The database name is put in front of the procedure name, so the call reaches that
		/// database whatever the connection's default catalog is.
		/// </summary>
		private string _database = ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			APToolkit aptk = new APToolkit();

			// A nonzero return from the toolkit counts as failure and ends the request before any
			// database work starts.
			if(aptk.OpenInputFile(Server.MapPath("Forms/IL444-4252.pdf")) != 0)
				throw new ApplicationException("An error occured opening up the pdf for the form");
			


			// The output is named MEMORY, and its bytes are read back later through BinaryImage
			// rather than from a file.
			if(aptk.OpenOutputFile("MEMORY") != 0)
				throw new ApplicationException("An error occured while opening the output file for the pdf document");

			SqlDataReader myReader = null;
			SqlConnection myConnection = null;
			try
			{
				//Open the database, create the command for the stored procedure, set the parameters and execute the reader
				myConnection = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoViewerConnectionString"]);
				SqlCommand cmd = myConnection.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = _database + ".dbo.GetInformationForPDF";
				cmd.Parameters.Clear();
				// A missing TransactionID converts to 0, and a non-numeric one makes
				// Convert.ToInt32 throw a FormatException.
				cmd.Parameters.Add("@TransactionID",SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["TransactionID"]);

				if(myConnection.State==ConnectionState.Closed)
					myConnection.Open();

				myReader = cmd.ExecuteReader();

				// Only the first header row is read; if that result set is empty the header fields
				// stay unset, but the item loop below still runs.
				if(myReader.Read())
				{
					aptk.SetFormFieldData("AGENCY/DIVISION/SECTION", "TORVILIO" , -997);

					aptk.SetFormFieldData("ADDRESS", Convert.ToString(myReader["AssigneeLocationName"])+" "+Convert.ToString(myReader["AssigneeLocationBuildingFloor"]), -997);
					aptk.SetFormFieldData("PHONE", string.Empty, -997);
					// TransactionDate is cast directly, so it must not be NULL; DueDate may be
					// NULL and then leaves its field blank.
					aptk.SetFormFieldData("DATE ASSIGNED", ((DateTime)myReader["TransactionDate"]).ToShortDateString(), -997);
					aptk.SetFormFieldData("SCHEDULED RETURN DATE",Convert.IsDBNull(myReader["DueDate"])?string.Empty:((DateTime) myReader["DueDate"]).ToShortDateString(), -997);
					aptk.SetFormFieldData("ACTUAL RETURN DATE",string.Empty, -997);
				}

				// The second result set holds one row per item.
				myReader.NextResult();

				// The counter is 1-based to match the field names, so the third row fills
				// DESCRIPTION3, MODEL3, SERIAL3 and so on. The assignee name is taken from the
				// first item row only, and these string columns must not be NULL because a direct
				// string cast of DBNull throws.
				int i = 1;
				while(myReader.Read())
				{
					if(i == 1)
						aptk.SetFormFieldData("ASSIGNEE", (string)myReader["AssigneeName"], -997);

					aptk.SetFormFieldData("DESCRIPTION"+i, (string)myReader["Manufacturer"], -997);
					aptk.SetFormFieldData("MODEL"+i, (string)myReader["Model"], -997);
					aptk.SetFormFieldData("SERIAL"+i, (string)myReader["SerialNumber"], -997);
					aptk.SetFormFieldData("ALBEDEX#"+i, (string)myReader["TagNumber"], -997);
					aptk.SetFormFieldData("COND"+i, (string)myReader["ConditionType"], -997);
					i++;
				}
				myReader.Close();
			}
			finally
			{
				//Close the database objects
				if(myReader != null)
					myReader.Close();
				// The finally block closes the reader and the connection even when reading or
				// filling a field throws.
				if(myConnection != null)
					myConnection.Close();
			}

			aptk.FlattenRemainingFormFields= -998;
			aptk.CopyForm(0, 0);



			// Both files are closed before BinaryImage is read, and Response.End stops further
			// page processing so only the PDF bytes are sent.
			aptk.CloseInputFile();			
			aptk.CloseOutputFile();	

			Response.ContentType = "application/pdf";
			Response.Charset=string.Empty;
			Response.BinaryWrite((byte[])aptk.BinaryImage());

			Response.End();
		}
	}
}
