/*
 * An ASMX web service whose GetInformation method loads one user's profile from a stored procedure
 * that returns five result sets in a fixed order: the user row, location rows, org units, job
 * titles and phone numbers. The reader moves between sections with NextResult, so the procedure's
 * result-set order is a contract this code depends on. Location rows arrive one per location code
 * and are folded into Location objects by consecutive LocationID. GetUserInformationProcessPage
 * also calls the method in-process and serializes the result with User.ToString.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Configuration;
using System.Data.SqlClient;

namespace LanraZo.WebServices.GetUserInformation
{
	public class GetUserInformation : System.Web.Services.WebService
	{
		public GetUserInformation()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
		
		//Required by the Web Services Designer 
		private IContainer components = null;
				
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		
		#endregion

		[WebMethod]
		public string HelloWorld()
		{
			return "Hello World";
		}

		/// <summary>
		/// When no user row comes back, the User keeps its defaults (UserID 0, null names) while
		/// the later result sets are still read into its lists.
		/// </summary>
		[WebMethod]
        public User GetInformation(int userID)
        {
            SqlConnection connection = null;
            SqlDataReader reader = null;
            User user = new User();

            try
            {
                connection = new SqlConnection(ConfigurationSettings.AppSettings["LanraZoViewerConnectionString"]);
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "dbo.GetUserInformationForWebService";
                command.Parameters.Clear();
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                if (connection.State == ConnectionState.Closed)
                    connection.Open();

                reader = command.ExecuteReader();

                // Only the first row of the first result set is used.
                if (reader.Read())
                {
                    user.UserID = Convert.ToInt32(reader["UserID"]);
                    user.FirstName = Convert.ToString(reader["FirstName"]);
                    user.LastName = Convert.ToString(reader["LastName"]);
                    user.UserName = Convert.ToString(reader["UserName"]);
                    user.DivisionID = Convert.ToInt32(reader["DivisionID"]);
					user.DivisionName = Convert.ToString(reader["DivisionName"]);
				}

				// Get the locations
				//
				Location location = null;
				reader.NextResult();
				while (reader.Read())
				{
					// A new Location starts whenever LocationID differs from the previous row. For
					// example, rows (7, code A), (7, code B), (9, no code) give Location 7 with
					// codes A and B, and Location 9 with none. Rows for one location must be
					// adjacent, or that location is split into two objects.
					if (location == null || location.LocationID != Convert.ToInt32(reader["LocationID"]))
					{
						// The finished location is stored when the id changes; the last one is
						// stored after the loop.
						if (location != null)
							user.Locations.Add(location);

						location = new Location();
						location.LocationID = Convert.ToInt32(reader["LocationID"]);
						location.Name = Convert.ToString(reader["Name"]);
						location.StreetAddress = Convert.ToString(reader["StreetAddress"]);
						location.City = Convert.ToString(reader["City"]);
						location.ZipCode = Convert.ToString(reader["ZipCode"]);
						location.Phone = Convert.ToString(reader["Phone"]);
						location.TTY = Convert.ToString(reader["TTY"]);
						location.Fax = Convert.ToString(reader["Fax"]);
						// Only a location's first row is checked for a null code; a later row for
						// the same location always adds a LocationCode, and a DBNull code there
						// becomes an empty string.
						if (!Convert.IsDBNull(reader["LocationCode"]))
						{
							LocationCode locationCode = new LocationCode();
							locationCode.Code = Convert.ToString(reader["LocationCode"]);
							locationCode.Description = Convert.ToString(reader["LocationCodeDescription"]);
							locationCode.PropertyControlCoordinatorID = (Convert.IsDBNull(reader["LocationCodePropertyControlCoordinatorID"]) ? string.Empty : Convert.ToString(reader["LocationCodePropertyControlCoordinatorID"]));
							location.LocationCodes.Add(locationCode);
						}
					}
					else if (location.LocationID == Convert.ToInt32(reader["LocationID"]))
					{
						LocationCode locationCode = new LocationCode();
						locationCode.Code = Convert.ToString(reader["LocationCode"]);
						locationCode.Description = Convert.ToString(reader["LocationCodeDescription"]);
						locationCode.PropertyControlCoordinatorID = (Convert.IsDBNull(reader["LocationCodePropertyControlCoordinatorID"]) ? string.Empty : Convert.ToString(reader["LocationCodePropertyControlCoordinatorID"]));
						location.LocationCodes.Add(locationCode);
					}
				}
				if (location != null)
					user.Locations.Add(location);

				// Get the organizational units
				//
				reader.NextResult();
				while (reader.Read())
				{
					OrgUnit orgUnit = new OrgUnit();
					orgUnit.OrgUnitID = Convert.ToInt32(reader["OrgUnitID"]);
					orgUnit.Name = Convert.ToString(reader["Name"]);

					user.OrgUnits.Add(orgUnit);
				}

				// Get the job titles
				//
				reader.NextResult();
				while (reader.Read())
				{
					JobTitle jobTitle = new JobTitle();
					jobTitle.JobTitleID = Convert.ToInt32(reader["JobTitleID"]);
					jobTitle.Name = Convert.ToString(reader["Name"]);

					user.JobTitles.Add(jobTitle);
				}

				// Get the phone numbers
				//
				reader.NextResult();
				while (reader.Read())
				{
					PhoneNumber phoneNumber = new PhoneNumber();
					phoneNumber.Phone = Convert.ToString(reader["Phone"]);
					phoneNumber.Extension = Convert.ToString(reader["Extension"]);
					phoneNumber.PhoneType = Convert.ToString(reader["PhoneType"]);
					// Convert.ToBoolean throws on DBNull, so PrivateNumber must be non-null in
					// every phone row.
					phoneNumber.PrivateNumber = Convert.ToBoolean(reader["PrivateNumber"]);

					user.PhoneNumbers.Add(phoneNumber);
				}
			}
			finally
			{
				// Reader before connection; the finally block runs on any exception, which still
				// reaches the caller.
				if (reader != null)
					reader.Close();
				if (connection != null)
					connection.Close();
			}
			
			return user;
        }
    }
}
