/*
 * A DataColumn that also carries three mapping names (form base ID, XML attribute name and
 * database column), set together with nullability and a default value when the column is built.
 */
using System;
using System.Data;
using LanraZo.Code.Controls;


namespace LanraZo.Code.Controls {
	public class RequestFormDataColumn : DataColumn {

		#region Properties

		private string _formBaseID;
		private string _xmlAttributeName;
        private string _databaseColumn;
        
		public string FormBaseID {
			get { return _formBaseID; }
			set { _formBaseID = value; }
		}

		public string XMLAttributeName {
			get { return _xmlAttributeName; }
			set { _xmlAttributeName = value; }
		}

        public string DatabaseColumn {
            get { return _databaseColumn; }
            set { _databaseColumn = value; }
        }
		
		#endregion

		#region Constructors  (2)

		/// <summary>
		/// Reuses columnName for all four names, so ("Age", typeof(int), false, 0) gives
		/// FormBaseID, XMLAttributeName and DatabaseColumn all equal to "Age".
		/// </summary>
		public RequestFormDataColumn(string columnName, Type dataType, bool canBeNull, object defaultValue)
            : this(columnName, columnName, columnName, columnName, dataType, canBeNull, defaultValue) {}
		
        public RequestFormDataColumn(string columnName, string databaseColumn, string formBaseID, string xmlAttributeName, Type dataType, bool canBeNull, object defaultValue) : base(columnName, dataType) {
			FormBaseID = formBaseID;
			XMLAttributeName = xmlAttributeName;
            DatabaseColumn = databaseColumn;
            // The base constructor already fixed the name and type.
            AllowDBNull = canBeNull;
			DefaultValue = defaultValue;
		}

		#endregion
	}
}
