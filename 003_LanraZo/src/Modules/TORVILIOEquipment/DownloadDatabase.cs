/*
 * Renders every result set of the DownloadDatabase stored procedure as plain HTML tables. It
 * implements ISaveable and passes itself with the page to Utility.SaveToFile during OnInit.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.TORVILIOEquipment
{
	public class DownloadDatabase : LanraZoBaseUserControl, ISaveable
	{
		private string _database = ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
		
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Utility.SaveToFile(this, LanraZoPage);
		}

		#region ISaveable members
		public string GetStyles()
		{
			return string.Empty;
		}

		public string GetPageTitle()
		{
			return "TORVILIO Equipment Database";
		}

		public void WriteCustomHeadTags(HtmlTextWriter writer)
		{
		}
		
		public void WriteBodyHTML(HtmlTextWriter writer)
		{
			SqlDataReader reader = null;
			
			try
			{
				SqlCommand command = DatabaseConnection.CreateCommand();
				
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _database + ".dbo.DownloadDatabase";
				command.Parameters.Clear();

				if(DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();

				reader = command.ExecuteReader();
				
				// The do-while writes a table for the first result set before checking NextResult,
				// then one table per further set. Each header row uses ColumnName from that set's
				// schema table.
				do
				{
					writer.WriteFullBeginTag("table");
					
					writer.WriteFullBeginTag("tr");
					DataTable schemaTable = reader.GetSchemaTable();		
					
					foreach(DataRow row in schemaTable.Rows)
					{
						writer.Write("<th>" + HttpUtility.HtmlEncode(Convert.ToString(row["ColumnName"])) + "</th>");
					}
			
					writer.WriteEndTag("tr");

					while(reader.Read())
					{
						writer.WriteFullBeginTag("tr");
						
						for(int fieldCount = 0; fieldCount < reader.FieldCount; fieldCount++)
						{
							writer.WriteFullBeginTag("td");
							// Each cell is formatted by GetDatabaseValue and then HTML-encoded.
							writer.Write(HttpUtility.HtmlEncode(GetDatabaseValue(reader[fieldCount])));
							writer.WriteEndTag("td");
						}
				
						writer.WriteEndTag("tr");
					}

					writer.WriteEndTag("table");
				} while(reader.NextResult());
			}
			finally
			{
				if(reader != null)
					reader.Close();
			}
		}		
	
		#endregion
		
				
		/// <summary>
		/// Converts a cell to text. DBNull gives an empty string, DateTime its short date without
		/// the time, bool gives Yes or No, and anything else uses ToString.
		/// </summary>
		private string GetDatabaseValue(object data)
		{
			if(Convert.IsDBNull(data))
				return string.Empty;
			else if(data.GetType() == typeof(DateTime))
				return Convert.ToDateTime(data).ToShortDateString();
			else if(data.GetType() == typeof(bool))
				return Convert.ToBoolean(data) ? "Yes" : "No";
				
			return data.ToString();
		}
	}		
}
