/*
 * Builds a move transaction PDF that can span several form templates and streams it back as the
 * response. OnLoad reads the header row of the first result set into the originating and assignee
 * location fields. It then sorts each item row of the second result set into one of two lists by
 * its EquipmentType. After that it adds filled templates to one shared toolkit output: the first
 * page when any non-BS items exist, a continuation page when there are more than six, and a
 * separate form when BS items exist. The _openedPDF flag lets whichever printing method runs first
 * open the in-memory output, and the later ones reuse it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using AlnoNo;


namespace LanraZo.Modules.TORVILIOEquipment
{
	public class PrintMoveTransaction : System.Web.UI.Page
	{
		private string _database = ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
		/// <summary>
		/// These location and coordinator fields are set only from the header row, and every
		/// printing method reads them, so they must be filled before any page is printed. If the
		/// header result set is empty they stay null.
		/// </summary>
		private string _originatingLocationCode;
		private string _originatingLocationName;
		private string _originatingStreetAddress;
		private string _originatingCity;
		private string _originatingBuildingFloor;
		private string _originatingPropertyControlCoordinatorName;
		private string _originatingPropertyControlCoordinatorPhone;
		private string _originatingPropertyControlCoordinatorPager;
		private string _originatingPropertyControlCoordinatorCell;
		private string _assigneeLocationCode;
		private string _assigneeLocationName;
		private string _assigneeStreetAddress;
		private string _assigneeCity;
		private string _assigneeBuildingFloor;
		private string _assigneePropertyControlCoordinatorName;
		private string _assigneePropertyControlCoordinatorPhone;
		private string _assigneePropertyControlCoordinatorPager;
		private string _assigneePropertyControlCoordinatorCell;
	
		/// <summary>
		/// Holds one non-BS item row with the columns the two MIS templates print; UserName carries
		/// the row's user name and assignee name joined by a space.
		/// </summary>
		private class MISTransaction
		{
			private string _tagNumber;
			private string _serialNumber;
			private string _manufacturer;
			private string _boaNumber;
			private string _model;
			private string _userName;

			public MISTransaction(string tagNumber, string serialNumber,string manufacturer, string boaNumber, string model, string userName)
			{
				_tagNumber = tagNumber;
				_serialNumber = serialNumber;
				_manufacturer = manufacturer;
				_boaNumber = boaNumber;
				_model = model;
				_userName = userName;
			}

			public string TagNumber
			{
				get{return _tagNumber;}
			}

			public string  SerialNumber
			{
				get{return _serialNumber;}
			}

			public string  Manufacturer
			{
				get{return _manufacturer;}
			}

			public string  BOANumber
			{
				get{return _boaNumber;}
			}

			public string  Model
			{
				get{return _model;}
			}

			public string  UserName
			{
				get{return _userName;}
			}
		}

		/// <summary>
		/// Holds one BS item row; its template prints only tag, description and user, so it keeps
		/// fewer columns than MISTransaction.
		/// </summary>
		private class BusinessServicesTransaction
		{
			private string _tagNumber;
			private string _model;
			private string _manufacturer;
			private string _userName;

			public BusinessServicesTransaction(string tagNumber, string model, string manufacturer, string userName)
			{
				_tagNumber = tagNumber;
				_model = model;
				_manufacturer = manufacturer;
				_userName = userName;
			}

			public string TagNumber
			{
				get{return _tagNumber;}
			}

			public string  Model
			{
				get{return _model;}
			}

			public string  Manufacturer
			{
				get{return _manufacturer;}
			}

			public string  UserName
			{
				get{return _userName;}
			}
		}

		/// <summary>
		/// The string == comparison is ordinal and case-sensitive, so any other value, including
		/// "bs", sends the row to the MIS list.
		/// </summary>
		private const string BUISNESS_SERVICES_TYPE = "BS";

		APToolkit _pdf;
		/// <summary>
		/// False until a printing method has run. Each printing method sets it to true, so only the
		/// first method to run opens the in-memory output and later templates go into that same
		/// output.
		/// </summary>
		bool _openedPDF;

		/// <summary>
		/// Both lists keep rows in result-set order, and that order decides which MIS items land on
		/// the first page and which on the continuation page.
		/// </summary>
		System.Collections.IList _misTransactions;
		System.Collections.IList _businessServicesTransactions;

		public PrintMoveTransaction()
		{
			_misTransactions = new System.Collections.ArrayList();
			_businessServicesTransactions = new System.Collections.ArrayList();
			_openedPDF = false;
		}

		protected override void OnLoad(EventArgs e)
		{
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
				// A missing TransactionID converts to 0, and a non-numeric one throws a
				// FormatException.
				cmd.Parameters.Add("@TransactionID",SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["TransactionID"]);

				if(myConnection.State==ConnectionState.Closed)
					myConnection.Open();

				myReader = cmd.ExecuteReader();

				if(myReader.Read())
				{
					// A NULL location code becomes empty; otherwise its first four characters are
					// dropped, so a code such as ABCD1234 is stored as 1234.
					_originatingLocationCode = Convert.IsDBNull(myReader["OriginatingLocationCode"])?string.Empty:Convert.ToString(myReader["OriginatingLocationCode"]).Substring(4); 
					_originatingLocationName = Convert.IsDBNull(myReader["OriginatingLocationName"])?string.Empty:Convert.ToString(myReader["OriginatingLocationName"]); 
					// Convert.ToString turns DBNull into an empty string, which the city checks in
					// the printing methods rely on to leave the city blank.
					_originatingStreetAddress = Convert.ToString(myReader["OriginatingLocationStreetAddress"]); 
					_originatingBuildingFloor = Convert.ToString(myReader["OriginatingLocationBuildingFloor"]); 
					_originatingCity = Convert.ToString(myReader["OriginatingLocationCity"]);
					_originatingPropertyControlCoordinatorName = Convert.ToString(myReader["OriginatingPropertyControlCoordinatorName"]);
					_originatingPropertyControlCoordinatorPhone = Convert.ToString(myReader["OriginatingPropertyControlCoordinatorPhone"]);
					_originatingPropertyControlCoordinatorPager = Convert.ToString(myReader["OriginatingPropertyControlCoordinatorPager"]);
					_originatingPropertyControlCoordinatorCell = Convert.ToString(myReader["OriginatingPropertyControlCoordinatorCell"]);

					_assigneeLocationCode = Convert.IsDBNull(myReader["AssigneeLocationCode"])?string.Empty:Convert.ToString(myReader["AssigneeLocationCode"]).Substring(4); 
					_assigneeLocationName = Convert.IsDBNull(myReader["AssigneeLocationName"])?string.Empty:Convert.ToString(myReader["AssigneeLocationName"]); 
					_assigneeStreetAddress = Convert.ToString(myReader["AssigneeLocationStreetAddress"]); 
					_assigneeBuildingFloor = Convert.ToString(myReader["AssigneeLocationBuildingFloor"]); 
					_assigneeCity = Convert.ToString(myReader["AssigneeLocationCity"]);
					_assigneePropertyControlCoordinatorName = Convert.ToString(myReader["AssigneePropertyControlCoordinatorName"]);
					_assigneePropertyControlCoordinatorPhone = Convert.ToString(myReader["AssigneePropertyControlCoordinatorPhone"]);
					_assigneePropertyControlCoordinatorPager = Convert.ToString(myReader["AssigneePropertyControlCoordinatorPager"]);
					_assigneePropertyControlCoordinatorCell = Convert.ToString(myReader["AssigneePropertyControlCoordinatorCell"]);

				}

				myReader.NextResult();

				while(myReader.Read())
				{
					// EquipmentType is cast directly and must not be NULL. The MIS constructor
					// also takes SerialNumber and BOANumber, which BS rows do not keep.
					if(((string)myReader["EquipmentType"]) == BUISNESS_SERVICES_TYPE)
						_businessServicesTransactions.Add(new BusinessServicesTransaction(Convert.ToString(myReader["TagNumber"]), Convert.ToString(myReader["Model"]), Convert.ToString(myReader["Manufacturer"]), Convert.ToString(myReader["UserName"])
							+" "+ Convert.ToString(myReader["AssigneeName"])));
					else
						_misTransactions.Add(new MISTransaction(Convert.ToString(myReader["TagNumber"]), Convert.ToString(myReader["SerialNumber"]), Convert.ToString(myReader["Manufacturer"]),
							Convert.ToString(myReader["BOANumber"]),Convert.ToString(myReader["Model"]),  Convert.ToString(myReader["UserName"])+" "+ Convert.ToString(myReader["AssigneeName"])));
			
				}
				myReader.Close();
			}
			finally
			{
				//Close the database objects
				if(myReader != null)
					myReader.Close();
				if(myConnection != null)
					myConnection.Close();
			}

			_pdf = new APToolkit();

			// For example, 9 MIS items and 2 BS items give a first page with items 1–6, a
			// continuation page with items 7–9, then the BS form. Four MIS items and no BS items
			// give only the first page.
			if(_misTransactions.Count != 0)
				PrintMISPDFFirstPage();

			if(_misTransactions.Count > 6)
				PrintMISPDFSecondPage();

			if(_businessServicesTransactions.Count != 0)
				PrintBusinessServicesPDF();

			// The output is closed before BinaryImage is read, and Response.End stops further page
			// processing so only the PDF bytes are sent.
			Response.ContentType = "application/pdf";
			Response.Charset=string.Empty;
			_pdf.CloseOutputFile();
			Response.BinaryWrite((byte[])_pdf.BinaryImage());
			Response.End();
		}

		private void PrintMISPDFFirstPage()
		{
			// Each printing method opens its own template, fills it, copies it and closes it
			// before returning, so the next method can open a different template.
			_pdf.OpenInputFile(Server.MapPath("Forms/IL444-4290-1.pdf"));
			
			if(! _openedPDF)
				_pdf.OpenOutputFile("MEMORY");

			_pdf.SetFormFieldData("origofcname", _originatingLocationName, -997);
			_pdf.SetFormFieldData("origofcstreet", _originatingStreetAddress, -997);
			_pdf.SetFormFieldData("origofcbldg", _originatingBuildingFloor, -997);
			// ", IL" is added only when the city is non-empty, so a blank city does not print a
			// lone ", IL".
			_pdf.SetFormFieldData("origofccity", _originatingCity == string.Empty?string.Empty:_originatingCity +", IL", -997);
			_pdf.SetFormFieldData("origofccode", _originatingLocationCode, -997);
			_pdf.SetFormFieldData("origcoord", _originatingPropertyControlCoordinatorName, -997);
			_pdf.SetFormFieldData("origofcphone",Utility.GetPhone(_originatingPropertyControlCoordinatorPhone), -997);
			_pdf.SetFormFieldData("origofcpager", Utility.GetPhone(_originatingPropertyControlCoordinatorPager), -997);
			_pdf.SetFormFieldData("origofccell", Utility.GetPhone(_originatingPropertyControlCoordinatorCell), -997);

			_pdf.SetFormFieldData("transofcname", _assigneeLocationName, -997);
			_pdf.SetFormFieldData("transofcstreet", _assigneeStreetAddress, -997);
			_pdf.SetFormFieldData("transofcbldg", _assigneeBuildingFloor, -997);
			_pdf.SetFormFieldData("transofccity", _assigneeCity == string.Empty?string.Empty:_assigneeCity +", IL", -997);
			_pdf.SetFormFieldData("transofccode", _assigneeLocationCode, -997);
			_pdf.SetFormFieldData("transcoord", _assigneePropertyControlCoordinatorName, -997);
			_pdf.SetFormFieldData("traqnsofcphone",Utility.GetPhone(_assigneePropertyControlCoordinatorPhone), -997);
			_pdf.SetFormFieldData("transofcpager", Utility.GetPhone(_assigneePropertyControlCoordinatorPager), -997);
			_pdf.SetFormFieldData("transofccell", Utility.GetPhone(_assigneePropertyControlCoordinatorCell), -997);

			// The first page takes at most six items in fields numbered 1 to 6; Math.Min stops
			// earlier when the list is shorter.
			for(int i = 0; i < Math.Min(6, _misTransactions.Count);i++)
			{
				MISTransaction t = (MISTransaction) _misTransactions[i];
				_pdf.SetFormFieldData("tag"+(i+1), t.TagNumber, -997);
				_pdf.SetFormFieldData("serial"+(i+1), t.SerialNumber, -997);
				_pdf.SetFormFieldData("manuf"+(i+1), t.Manufacturer, -997);
				_pdf.SetFormFieldData("boa"+(i+1), t.BOANumber, -997);
				_pdf.SetFormFieldData("mod"+(i+1), t.Model, -997);
				_pdf.SetFormFieldData("racf"+(i+1), t.UserName, -997);
			}

			_pdf.FlattenRemainingFormFields= -998;
			_pdf.CopyForm(0, 0);

			_pdf.CloseInputFile();

			_openedPDF = true;
		}

		private void PrintMISPDFSecondPage()
		{

			_pdf.OpenInputFile(Server.MapPath("Forms/IL444-4290-2.pdf"));
			
			if(! _openedPDF)
				_pdf.OpenOutputFile("MEMORY");

			// Numbering follows the overall list index, so the item at index 6 fills tag7, serial7
			// and so on. The continuation template's fields are therefore named from 7 upward.
			for(int i = 6; i < _misTransactions.Count;i++)
			{
				MISTransaction t = (MISTransaction) _misTransactions[i];
				_pdf.SetFormFieldData("tag"+(i+1), t.TagNumber, -997);
				_pdf.SetFormFieldData("serial"+(i+1), t.SerialNumber, -997);
				_pdf.SetFormFieldData("manuf"+(i+1), t.Manufacturer, -997);
				_pdf.SetFormFieldData("boa"+(i+1), t.BOANumber, -997);
				_pdf.SetFormFieldData("mod"+(i+1), t.Model, -997);
				_pdf.SetFormFieldData("racf"+(i+1), t.UserName, -997);
			}

			_pdf.FlattenRemainingFormFields= -998;
			_pdf.CopyForm(0, 0);

			_pdf.CloseInputFile();

			_openedPDF = true;
		}

		/// <summary>
		/// Fills the BS form with both locations and one group of fields per BS item, adding its
		/// page to the shared output after any MIS pages.
		/// </summary>
		private void PrintBusinessServicesPDF()
		{
			_pdf.OpenInputFile(Server.MapPath("Forms/IL444-0701.pdf"));
			
			if(! _openedPDF)
				_pdf.OpenOutputFile("MEMORY");
				
			_pdf.SetFormFieldData("From: Contact", _originatingPropertyControlCoordinatorName, -997);
			_pdf.SetFormFieldData("Phone Number", Utility.GetPhone(_originatingPropertyControlCoordinatorPhone), -997);
			_pdf.SetFormFieldData("Office Name", _originatingLocationName, -997);
			_pdf.SetFormFieldData("Street Address", _originatingStreetAddress, -997);
			// The building fields on this form are left blank, even though building and floor
			// values were read for both locations.
			_pdf.SetFormFieldData("Bldg", string.Empty, -997);
			_pdf.SetFormFieldData("City", _originatingCity == string.Empty ? string.Empty : _originatingCity +", IL", -997);
			_pdf.SetFormFieldData("Location Code", _originatingLocationCode, -997);

			_pdf.SetFormFieldData("From: Contact 2", _assigneePropertyControlCoordinatorName, -997);
			_pdf.SetFormFieldData("Phone Number 2", Utility.GetPhone(_assigneePropertyControlCoordinatorPhone), -997);
			_pdf.SetFormFieldData("Office Name 2", _assigneeLocationName, -997);
			_pdf.SetFormFieldData("Street Address 2", _assigneeStreetAddress, -997);
			_pdf.SetFormFieldData("Bldg 2", string.Empty, -997);
			_pdf.SetFormFieldData("City 2", _assigneeCity == string.Empty ? string.Empty : _assigneeCity+", IL", -997);
			_pdf.SetFormFieldData("Location Code 2", _assigneeLocationCode, -997);

			// The first row uses the bare field names, and later rows add a space and the index,
			// so row 3 fills "Tag Number 3" and "Description 3".
			int i = 1;
			foreach(BusinessServicesTransaction t in _businessServicesTransactions)
			{
				_pdf.SetFormFieldData("Tag Number"+(i == 1?string.Empty:" "+i), t.TagNumber, -997);
				// The manufacturer and a trailing space are prefixed only when the manufacturer is
				// non-empty: Maker and X1 give "Maker X1", while an empty manufacturer gives just
				// "X1".
				_pdf.SetFormFieldData("Description"+(i == 1?string.Empty:" "+i), (t.Manufacturer == string.Empty?string.Empty:t.Manufacturer +" ")+t.Model, -997);
				_pdf.SetFormFieldData("User Name/User ID"+(i == 1?string.Empty:" "+i), t.UserName, -997);
				i++;
			}
			
			_pdf.FlattenRemainingFormFields= -998;
			_pdf.CopyForm(0, 0);

			_pdf.CloseInputFile();

			_openedPDF = true;
		}
	}
}
