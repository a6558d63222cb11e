/*
 * Exports MIS requests as an HTML table. WriteBodyHTML calls the DownloadMISRequests stored
 * procedure, filtered by the Bureau and BureauGroup query string values, and reads three result
 * sets in order. The first gives one text row per request, the second sets a true flag in the
 * column mapped from each request type, and the third fills numbered item and quantity columns.
 * CreateRequestTypeMapping must run before CreateDataTable, and both must run before
 * GetRowForRequestID locates rows; all three share the _requestTypeMapping and _dataTable fields.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.DRSMISRequest
{
	/// <summary>
	/// Implements ISaveable so OnInit can pass it to Utility.SaveToFile; the ISaveable members
	/// supply a fixed title, empty styles and head tags, and the body.
	/// </summary>
	public class DownloadDatabase : LanraZoBaseUserControl, ISaveable
	{
		/// <summary>
		/// Maps each request type name returned by the second result set to the name of its flag
		/// column in _dataTable; rebuilt on every WriteBodyHTML call.
		/// </summary>
		private Hashtable _requestTypeMapping;
		/// <summary>
		/// Rebuilt by CreateDataTable for each export; its columns come from the first result set's
		/// schema, the type mapping, and the nine item slots.
		/// </summary>
		private DataTable _dataTable;
		private string _database = System.Configuration.ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];

		#region -= Initialization =-
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			
			Utility.SaveToFile(this, LanraZoPage);
		}
		#endregion
		#region -= Utility =-
		public void CreateRequestTypeMapping()
		{
			// Hashtable enumeration order is unspecified, so the flag columns CreateDataTable adds
			// from Values may appear in any order after the request fields.
			_requestTypeMapping = new Hashtable();
			_requestTypeMapping.Add("Voice Line", "tVoiceLine");
			_requestTypeMapping.Add("Phone Jack", "tPhoneJack");
			_requestTypeMapping.Add("Phone Set", "tPhoneSet");
			_requestTypeMapping.Add("Voice Mail", "tVoiceMail");
			_requestTypeMapping.Add("Fax Line", "tFaxLine");
			_requestTypeMapping.Add("LAN Jack", "tLanJack");
			_requestTypeMapping.Add("Telecom Removal", "tRemoval");
			_requestTypeMapping.Add("Telecom Relocation", "tRelocation");
			_requestTypeMapping.Add("Pager", "tPager");
			_requestTypeMapping.Add("Cell Phone", "tCellPhone");
			_requestTypeMapping.Add("Credit Card", "tCreditCard");
			_requestTypeMapping.Add("Telecom Other", "tOther");
			_requestTypeMapping.Add("Hardware", "dHardware");
			_requestTypeMapping.Add("Software", "dSoftware");
			_requestTypeMapping.Add("Installation", "dInstallation");
			_requestTypeMapping.Add("Data Processing Relocation", "dRelocation");
			_requestTypeMapping.Add("Data Processing Removal", "dRemoval");
			_requestTypeMapping.Add("RLN", "dRemoteLanAccess");
			_requestTypeMapping.Add("Internet", "dInternet");
			_requestTypeMapping.Add("Data Processing Other", "dOther");
		}

		public void CreateDataTable(SqlDataReader reader)
		{
			_dataTable = new DataTable();

			DataTable schemaTable = reader.GetSchemaTable();

			// Each schema row describes one field of the first result set; the column is typed
			// string because GetDatabaseValue turns every value into text, and its position
			// matches the reader ordinal used by the copy loop in WriteBodyHTML.
			foreach(DataRow schemaRow in schemaTable.Rows)
				_dataTable.Columns.Add(new DataColumn(Convert.ToString(schemaRow["ColumnName"]), typeof(string)));

			DataColumn requestTypeColumn;

			foreach(string requestType in _requestTypeMapping.Values)
			{
				requestTypeColumn = new DataColumn(requestType, typeof(bool));
				// Requests with no row of this type in the second result set keep false, which
				// GetExcelValue prints as "0".
				requestTypeColumn.DefaultValue = false;
				_dataTable.Columns.Add(requestTypeColumn);
			}

			// Adds nine pairs, requestItem1/requestQty1 through requestItem9/requestQty9.
			for(int i = 1; i < 10; i++)
			{
				DataColumn requestItemColumn = new DataColumn("requestItem" + i, typeof(string));
				DataColumn requestQtyColumn = new DataColumn("requestQty" + i, typeof(int));

				_dataTable.Columns.Add(requestItemColumn);
				_dataTable.Columns.Add(requestQtyColumn);
			}
		}

		/// <summary>
		/// Turns one first-result-set value into text: DBNull becomes an empty string, dates keep
		/// only the short date in the current culture, and booleans become "1" or "0".
		/// </summary>
		private object GetDatabaseValue(object data)
		{
			if (Convert.IsDBNull(data))
				return string.Empty;
			else if (data.GetType() == typeof(DateTime))
				return Convert.ToDateTime(data).ToShortDateString();
			else if (data.GetType() == typeof(bool))
				return Convert.ToBoolean(data) ? "1" : "0";
			else
				return data.ToString();
		}

		/// <summary>
		/// No DBNull branch is needed because DBNull.ToString() returns an empty string, so
		/// unfilled item and quantity cells print as nothing.
		/// </summary>
		private string GetExcelValue(object data)
		{
			if (data.GetType() == typeof(DateTime))
				return Convert.ToDateTime(data).ToShortDateString();
			else if (data.GetType() == typeof(bool))
				return Convert.ToBoolean(data) ? "1" : "0";
			else
				return data.ToString();
		}

		/// <summary>
		/// Scans forward from startingIndex (negative values such as the int.MinValue seed start at
		/// 0) and on a match moves startingIndex past the row found. Example: with rows for
		/// RequestIDs 5, 7, 9 and startingIndex 0, asking for 7 returns row 1 and sets
		/// startingIndex to 2, so the next lookup starts at 9. Later result sets must list requests
		/// in the same order as the first, or the lookup throws.
		/// </summary>
		private DataRow GetRowForRequestID(int requestID, ref int startingIndex)
		{
			int currentIndex = startingIndex < 0 ? 0 : startingIndex;

			for(int i = currentIndex; i < _dataTable.Rows.Count; i++)
			{
				if (Convert.ToInt32(_dataTable.Rows[i]["RequestID"]) == requestID)
				{
					startingIndex = i + 1;
					return _dataTable.Rows[i];
				}
			}

			throw new ApplicationException("A DataRow with a RequestID of " + requestID + " could not be found");
		}
		#endregion
		#region -= ISaveable Members =-
		public string GetStyles()
		{
			return string.Empty;
		}

		public string GetPageTitle()
		{
			return "MIS Request";
		}

		public void WriteCustomHeadTags(HtmlTextWriter writer)
		{
		}

		public void WriteBodyHTML(HtmlTextWriter writer)
		{
			// Rebuilt before CreateDataTable, which adds one column per mapping value.
			this.CreateRequestTypeMapping();

			SqlDataReader reader = null;

			try
			{
				SqlCommand command = DatabaseConnection.CreateCommand();

				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _database + ".dbo.DownloadMISRequests";
				command.Parameters.Clear();
				// A missing or empty query string value is sent as NULL rather than an empty
				// string.
				command.Parameters.Add("@Bureau", SqlDbType.NVarChar, 50).Value = (Request.QueryString["Bureau"] != null && Request.QueryString["Bureau"] != string.Empty) ? (object) Request.QueryString["Bureau"] : DBNull.Value;
				command.Parameters.Add("@BureauGroup", SqlDbType.NVarChar, 10).Value = (Request.QueryString["BureauGroup"] != null && Request.QueryString["BureauGroup"] != string.Empty) ? (object) Request.QueryString["BureauGroup"] : DBNull.Value;

				// The shared connection is opened only when closed; the finally block closes just
				// the reader.
				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();

				reader = command.ExecuteReader();
				this.CreateDataTable(reader);

				while(reader.Read())
				{
					DataRow row = _dataTable.NewRow();

					// Copying by ordinal works because the leading columns of _dataTable were
					// created from this same result set's schema.
					for(int i = 0; i < reader.FieldCount; i++)
						row[i] = GetDatabaseValue(reader[i]);

					_dataTable.Rows.Add(row);
				}

				reader.NextResult();

				DataRow dataRow = null;
				int requestID = int.MinValue;
				int startingIndex = int.MinValue;

				while(reader.Read())
				{
					// A lookup happens only when RequestID changes, so rows of one request are
					// expected to be consecutive.
					if (Convert.ToInt32(reader["RequestID"]) != requestID)
					{
						requestID = Convert.ToInt32(reader["RequestID"]);
						dataRow = GetRowForRequestID(requestID, ref startingIndex);
					}

					// The RequestType text picks the flag column through the mapping; for example
					// "Pager" sets tPager to true.
					dataRow[Convert.ToString(_requestTypeMapping[Convert.ToString(reader["RequestType"])])] = true;
				}

				reader.NextResult();

				dataRow = null;
				requestID = int.MinValue;
				// Restarts at 1 for each request, so its first item fills requestItem1 and
				// requestQty1.
				int columnIndex = 1;
				startingIndex = int.MinValue;

				while(reader.Read())
				{
					if (Convert.ToInt32(reader["RequestID"]) != requestID)
					{
						requestID = Convert.ToInt32(reader["RequestID"]);
						dataRow = GetRowForRequestID(requestID, ref startingIndex);
						columnIndex = 1;
					}

					// Items without an equipment type use RequestItemName; otherwise CategoryType,
					// with the subcategory in parentheses when present, such as "Printer (Laser)".
					if (Convert.IsDBNull(reader["EquipmentType"]))
						dataRow["requestItem" + columnIndex] = Convert.ToString(reader["RequestItemName"]);
					else if (Convert.ToString(reader["SubCategoryType"]) == string.Empty)
						dataRow["requestItem" + columnIndex] = Convert.ToString(reader["CategoryType"]);
					else
						dataRow["requestItem" + columnIndex] = Convert.ToString(reader["CategoryType"]) + " (" + Convert.ToString(reader["SubCategoryType"]) + ")";

					dataRow["requestQty" + columnIndex] = Convert.ToInt32(reader["Quantity"]);

					columnIndex++;
				}

				// Writes a caption, a header row of column names, then one row per request with
				// every cell HTML-encoded.
				writer.WriteFullBeginTag("table");
					writer.WriteFullBeginTag("caption"); writer.Write("MIS Request"); writer.WriteEndTag("caption");
					writer.WriteFullBeginTag("tr");

					foreach(DataColumn column in _dataTable.Columns)
					{
						writer.WriteFullBeginTag("th"); writer.Write(column.ColumnName); writer.WriteEndTag("th");
					}

					writer.WriteEndTag("tr");

					foreach(DataRow row in _dataTable.Rows)
					{
						writer.WriteFullBeginTag("tr");

						foreach(DataColumn column in _dataTable.Columns)
						{
							writer.WriteFullBeginTag("td"); writer.WriteEncodedText(this.GetExcelValue(row[column])); writer.WriteEndTag("td");
						}

						writer.WriteEndTag("tr");
					}

				writer.WriteEndTag("table");
				writer.Flush();
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}
		#endregion
	}
}
