/*
 * Collects repeated, numbered form fields into typed DataTable rows and writes those rows out as
 * XML or CSV. Each column must be a RequestFormDataColumn that names a form field prefix, and
 * every field sharing one numeric suffix forms one row. The form-based Initialize converts posted
 * text through GetColumnValue and drops rows that lack a required value; the reader-based
 * Initialize fills rows from a data reader instead. GetXML and GetCSV both format values through
 * GetXMLAttributeValue, so empty values, dates and booleans come out the same way in both.
 * RemoveDuplicateRows can thin the rows in between.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;

namespace LanraZo.Code.Controls {

    public class RequestFormDataTable : DataTable {

        public void Initialize(NameValueCollection request) {
            //find a data column that is not a boolean type as we will iterate through its FormBaseID to 
            //find each row of posted form data we need to add
            RequestFormDataColumn referenceColumn = null;
            foreach(RequestFormDataColumn column in Columns) {
                // Boolean columns are skipped here because GetColumnValue turns a missing field
                // into false, so their keys cannot show which rows were posted.
                if(column.DataType != typeof(bool)) {
                    referenceColumn = column;
                    break;
                }
            }
            if(referenceColumn == null)
                throw new ApplicationException("The object RequestFormDataTable cannot be used when it has no columns that have a data type other than System.Boolean");

            // Removing every digit from a key's suffix leaves nothing only when the suffix is all
            // digits.
            Regex regex = new Regex(@"\d", RegexOptions.Compiled);
            string currentKeyValue;
            DataRow row;
            bool includeRow;
            object formValue;

            foreach(string key in request.Keys) {
                // With a FormBaseID of "Name", the keys "Name1" and "Name2" pass, and "NameX" does
                // not. A key equal to the prefix alone also passes, with an empty suffix. Every
                // column is then read at its own prefix plus that suffix.
                if(key.StartsWith(referenceColumn.FormBaseID) && regex.Replace(key.Replace(referenceColumn.FormBaseID, string.Empty), string.Empty) == string.Empty) {
                    currentKeyValue = key.Substring(referenceColumn.FormBaseID.Length);
                    row = NewRow();
                    includeRow = true;
                    //set the datarow's values for each datacolumn
                    foreach(RequestFormDataColumn column in Columns) {
                        formValue = GetColumnValue(column, request[column.FormBaseID + currentKeyValue]);
                        if(!column.AllowDBNull) {
                            // A blank value in a column that disallows DBNull drops the whole row.
                            // The break skips the remaining columns, and the row is never added.
                            if(formValue == null || formValue == DBNull.Value || formValue.ToString().Trim() == string.Empty) {
                                //if the column doesn't allow DBNull and the form value is a null value, we need to get out
                                //of there quickly because we're not even going to include this row in the table and its columns!
                                includeRow = false;
                                break;
                            }
                        }
                        row[column] = formValue;
                    }
                    if(includeRow)
                        Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Converts one posted string to the column's type; any type other than string, int, bool
        /// or DateTime throws.
        /// </summary>
        private object GetColumnValue(RequestFormDataColumn column, string formValue) {
            if(column.DataType == typeof(string))
                return formValue;
            else if(column.DataType == typeof(int)) {
                try {
                    // For int columns, an empty or missing field gives DBNull directly, and only
                    // unparseable text reaches the catch.
                    if(formValue == string.Empty || formValue == null)
                        return DBNull.Value;
                    return Convert.ToInt32(formValue);
                } catch(Exception) {
                    // DataColumn.DefaultValue is DBNull unless it has been set, so this fallback
                    // gives DBNull when no default was configured.
                    if(column.DefaultValue != null)
                        return column.DefaultValue;
                    else
                        return DBNull.Value;
                }
            } else if(column.DataType == typeof(bool))
                return (formValue != null && formValue != string.Empty);
            else if(column.DataType == typeof(DateTime)) {
                try {
                    // Unlike the int branch, an empty DateTime field throws on purpose, so it goes
                    // to the column default when one is set.
                    if(formValue == string.Empty || formValue == null)
                        throw new Exception();
                    return Convert.ToDateTime(formValue);
                } catch(Exception) {
                    if(column.DefaultValue != null)
                        return column.DefaultValue;
                    else
                        return DBNull.Value;
                }
            } else
                throw new ApplicationException(column.DataType + " is not supported");
        }

        /// <summary>
        /// Gives the text form of one cell, or null when the cell is null or DBNull. Callers treat
        /// null as "write nothing".
        /// </summary>
        private string GetXMLAttributeValue(RequestFormDataColumn column, DataRow row) {
            if(row[column] == null || row[column] == DBNull.Value)
                return null;
            if(column.DataType == typeof(string))
                return row[column].ToString();
            else if(column.DataType == typeof(int)) {
                try {
                    if(row[column].ToString() == string.Empty)
                        throw new Exception();
                    // Round-trips through Int32 so the text is a plain integer; text that will not
                    // convert falls back to the column default.
                    return Convert.ToInt32(row[column]).ToString();
                } catch(Exception) {
                    if(column.DefaultValue != null)
                        return column.DefaultValue.ToString();
                    else
                        return null;
                }
            } else if(column.DataType == typeof(DateTime)) {
                try {
                    if(row[column].ToString() == string.Empty)
                        throw new Exception();
                    // ToShortDateString follows the current culture, so the date format in the
                    // output depends on the server setting.
                    return Convert.ToDateTime(row[column]).ToShortDateString();
                } catch(Exception) {
                    if(column.DefaultValue != null)
                        return column.DefaultValue.ToString();
                    else
                        return null;
                }
            } else if(column.DataType == typeof(bool))
                return Convert.ToBoolean(row[column]) ? "1" : "0";
            else
                throw new ApplicationException(column.DataType + " is not supported");
        }

        /// <summary>
        /// removes rows that are duplicates of other rows based on the columns passed in as a parameter
        /// </summary>
        public void RemoveDuplicateRows(params RequestFormDataColumn[] columns) {
            IList removeRows = new ArrayList();

            string filter;
            DataRow[] selectedRows;
            foreach(DataRow row in Rows) {
                if(removeRows.Contains(row) == false) {
                    filter = string.Empty;
                    for(int x = 0; x < columns.Length; x++) {
                        if(x != 0)
                            filter += " AND ";
                        // Every column is compared as a quoted string literal, with embedded
                        // quotes doubled: a value of O'Brien becomes 'O''Brien'.
                        filter += columns[x].ColumnName + " = '" + Convert.ToString(row[columns[x]]).Replace("'", "''") + "'";
                    }
                    // Of the rows the filter matches, the first that Select returns is kept and
                    // the rest are marked. Marked rows are not used again as a key.
                    selectedRows = Select(filter);
                    for(int x = 1; x < selectedRows.Length; x++) {
                        removeRows.Add(selectedRows[x]);
                    }
                }
            }

            // Rows are removed only after the scan, because removing them while enumerating Rows
            // would break the enumeration.
            foreach(DataRow row in removeRows) {
                Rows.Remove(row);
            }
        }


        /// <summary>
        /// Creates XML for the RequestFormDataTable if you need all the data in the table based on the column XMLAttributeName property
        /// </summary>
        public string GetXML(string rootElement, string itemElement) { return GetXML(rootElement, itemElement, string.Empty); }
        /// <summary>
        /// Creates XML for the RequestFormDataTable if you need all the data in the table based on the column XMLAttributeName property
        /// </summary>
        public string GetXML(string rootElement, string itemElement, string rankAttribute) {
            StringBuilder sb = new StringBuilder();
            // Written straight into the StringBuilder without an XML declaration, so the result is
            // one element that can be embedded in other text.
            XmlTextWriter xmlTextWriter = new XmlTextWriter(new StringWriter(sb));
            xmlTextWriter.WriteStartElement(rootElement);
            for(int x = 0; x < Rows.Count; x++) {
                xmlTextWriter.WriteStartElement(itemElement);
                foreach(RequestFormDataColumn column in Columns) {
                    // Columns with no XMLAttributeName are left out, and cells that format to null
                    // add no attribute.
                    if(column.XMLAttributeName != string.Empty && column.XMLAttributeName != null) {
                        string xmlAttributeValue = GetXMLAttributeValue(column, Rows[x]);
                        if(xmlAttributeValue != null)
                            xmlTextWriter.WriteAttributeString(column.XMLAttributeName, xmlAttributeValue);
                    }
                }
                // The rank is the 1-based position of the row in the table, for example rank="1"
                // on the first item.
                if(rankAttribute != string.Empty)
                    xmlTextWriter.WriteAttributeString(rankAttribute, (x + 1).ToString());
                xmlTextWriter.WriteEndElement();
            }
            xmlTextWriter.WriteEndElement();
            // Flush pushes buffered output into the StringBuilder before it is read.
            xmlTextWriter.Flush();
            return sb.ToString();
        }
        public string GetXML(DataView dataView, string rootElement, string itemElement, string rankAttribute) {
            // Reading dataView[x].Row assumes the view's rows are this table's rows, and their
            // columns are cast to RequestFormDataColumn.
            if(dataView.Table != this)
                throw new ArgumentException("The parameter dataView needs to be based off the RequestFormDataTable object calling this method");

            StringBuilder sb = new StringBuilder();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(new StringWriter(sb));
            xmlTextWriter.WriteStartElement(rootElement);
            for(int x = 0; x < dataView.Count; x++) {
                xmlTextWriter.WriteStartElement(itemElement);
                for(int y = 0; y < Columns.Count; y++) {
                    RequestFormDataColumn column = (RequestFormDataColumn)Columns[y];
                    if(column.XMLAttributeName != string.Empty && column.XMLAttributeName != null) {
                        string xmlAttributeValue = GetXMLAttributeValue(column, dataView[x].Row);
                        if(xmlAttributeValue != null)
                            xmlTextWriter.WriteAttributeString(column.XMLAttributeName, xmlAttributeValue);
                    }
                }
                // Here the rank follows the view's order, so a sorted or filtered view numbers its
                // visible rows from 1.
                if(rankAttribute != string.Empty)
                    xmlTextWriter.WriteAttributeString(rankAttribute, (x + 1).ToString());
                xmlTextWriter.WriteEndElement();
            }
            xmlTextWriter.WriteEndElement();
            xmlTextWriter.Flush();
            return sb.ToString();
        }
        public string GetXML(DataView dataView, string rootElement, string itemElement) { return GetXML(dataView, rootElement, itemElement, string.Empty); }

        /// <summary>
        /// Creates CSV from the RequestFormDataTable for the columns specified
        /// </summary>
        public string GetCSV(bool includeNewLineAfterRow, params RequestFormDataColumn[] columns) {
            StringBuilder sb = new StringBuilder();
            string value;
            foreach(DataRow row in Rows) {
                for(int x = 0; x < columns.Length; x++) {
                    if(x != 0)
                        sb.Append(",");
                    // Cells are formatted the same way as for XML, so null and DBNull give an
                    // empty field between commas.
                    value = GetXMLAttributeValue(columns[x], row);
                    if(value != null && value != string.Empty) {
                        // Fields that hold a comma, quote or line break are quoted and their
                        // quotes doubled: a"b becomes "a""b".
                        if(value.IndexOf(",") != -1 || value.IndexOf("\"") != -1 || value.IndexOf("\n") != -1 || value.IndexOf("\r") != -1)
                            sb.Append("\"" + value.Replace("\"", "\"\"") + "\"");
                        else
                            sb.Append(value);
                    }
                }
                // With a single column, each value gets a trailing comma, so values 5 and 7
                // without newlines give "5,7,".
                if(columns.Length == 1)
                    sb.Append(",");
                // Without the newline, rows are appended directly after one another.
                if(includeNewLineAfterRow)
                    sb.Append(Environment.NewLine);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Initializes a RequestFormDataTable from a datareader by adding a row where each RequestFormDataColumn being added has a DatabaseColumn which is the target of the RequestFormDataColumn
        /// </summary>
        public void Initialize(IDataReader reader) {
            while(reader.Read()) {
                DataRow row = NewRow();
                foreach(RequestFormDataColumn column in Columns) {
                    // Columns with an empty DatabaseColumn keep their default value in each new
                    // row.
                    if(column.DatabaseColumn != string.Empty)
                        row[column] = reader[column.DatabaseColumn];
                }
                Rows.Add(row);
            }
        }

    }

}
