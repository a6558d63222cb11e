/*
 * Page that answers posted requests for drop-down contents. With both Equipment and Category form
 * values it writes the matching subcategories; with only Equipment it writes the categories;
 * otherwise it writes a plain message. Each list is written as a select element whose options use
 * the HTML-encoded name as both value and text. Each query opens its own connection from a
 * separate connection-string app setting and closes it afterwards.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;

namespace LanraZo.Modules.TORVILIOEquipment
{
	/// <summary>
	/// Summary description for GetCategoryInformation.
	/// </summary>
	public class GetCategoryInformation : System.Web.UI.Page
	{public GetCategoryInformation()
	 {
	 }

	 /// <summary>
	 /// Database name placed before ".dbo." in each stored procedure name.
	 /// </summary>
	 private string _database = System.Configuration.ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];

	 protected override void OnLoad(EventArgs e)
	 {
		 base.OnLoad (e);
		 // Category is used only when Equipment is also present; a Category value on its own falls
		 // through to the message.
		 if (this.Request.Form["Equipment"] != null && this.Request.Form["Category"] != null)
			 Response.Write(GetSubCategoryInformationFromDatabase(this.Request.Form["Equipment"], this.Request.Form["Category"]));
		 else if (this.Request.Form["Equipment"] != null)
			 Response.Write(GetCategoryInformationFromDatabase(this.Request.Form["Equipment"]));
		 else
			Response.Write("I'm not sure what to get");
		 Response.AddHeader("Content-Type", "text/xml");
		 Response.Flush();
		 // Ends the response, so only the written fragment is sent and no page markup follows.
		 Response.End();
		 
	 }



		/// <summary>
		/// Creates its own connection for this call and closes both reader and connection in the
		/// finally block.
		/// </summary>
		private string GetSubCategoryInformationFromDatabase(string equipmentType, string categoryType)
		{
			StringBuilder html = new StringBuilder();
			SqlDataReader reader = null;
			SqlConnection conn = null;
			try
			{
				conn = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoViewerConnectionString"]);
				
				SqlCommand command = conn.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _database + ".dbo.GetAllSubCategories";
				command.Parameters.Clear();
				command.Parameters.Add("@EquipmentType", SqlDbType.Char,10).Value = equipmentType;
				command.Parameters.Add("@CategoryType", SqlDbType.Char,30).Value = categoryType;

				if (conn.State == ConnectionState.Closed)
					conn.Open();
				
				reader = command.ExecuteReader();
				// An empty result still produces "<select></select>".
				html.Append("<select>");
				while(reader.Read())
					html.Append("<option value=\"" + HttpUtility.HtmlEncode((string)reader["SubCategoryType"]) + "\">" + HttpUtility.HtmlEncode((string)reader["SubCategoryType"]) + "</option>");
				html.Append("</select>");
			}
			finally			
			{
				if (reader != null)
					reader.Close();
				if (conn != null)
					conn.Close();
			}


			return html.ToString();
		}


	



		/// <summary>
		/// Same pattern as the subcategory query, but it lists the categories of one equipment type
		/// from GetAllCategories.
		/// </summary>
		private string GetCategoryInformationFromDatabase(string equipmentType)
		{
			StringBuilder html = new StringBuilder();
			SqlDataReader reader = null;
			SqlConnection conn = null;
			try
			{
				conn = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoViewerConnectionString"]);
				
				SqlCommand command = conn.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _database + ".dbo.GetAllCategories";
				command.Parameters.Clear();
				command.Parameters.Add("@EquipmentType", SqlDbType.Char,10).Value = equipmentType;

				if (conn.State == ConnectionState.Closed)
					conn.Open();
				
				reader = command.ExecuteReader();
				html.Append("<select>");
				while(reader.Read())
					html.Append("<option value=\"" + HttpUtility.HtmlEncode((string)reader["CategoryType"]) + "\">" + HttpUtility.HtmlEncode((string)reader["CategoryType"]) + "</option>");
				html.Append("</select>");
			
			}
			finally			
			{
				if (reader != null)
					reader.Close();
				if (conn != null)
					conn.Close();
			}


			return html.ToString();

		}
	}
}
