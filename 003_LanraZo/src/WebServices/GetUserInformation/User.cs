/*
 * Data classes for a user profile and its nested locations, location codes, org units, job titles
 * and phone numbers. Each class carries XmlSerializer attributes for the web service and a
 * ToString override that writes matching lowercase XML by hand. The element names in ToString
 * mirror the attribute names, so both forms match only while the two are edited together.
 * User.ToString nests the children's ToString output inside wrapper elements.
 */
using System.Collections;
using System.Xml.Serialization;
using System.Text;

namespace LanraZo.WebServices.GetUserInformation
{
	/// <summary>
	/// The XmlInclude entries tell the serializer which element types can appear in the untyped
	/// ArrayList members.
	/// </summary>
	[XmlRootAttribute("user")]
	[XmlIncludeAttribute(typeof(JobTitle))]
	[XmlIncludeAttribute(typeof(PhoneNumber))]
	[XmlIncludeAttribute(typeof(Location))]
	[XmlIncludeAttribute(typeof(LocationCode))]
	[XmlIncludeAttribute(typeof(OrgUnit))]
	public class User
	{
		/// <summary>
		/// Items must be Location objects, because the foreach in ToString casts each one and would
		/// throw InvalidCastException on any other type.
		/// </summary>
		[XmlArrayAttribute("locations"), XmlArrayItemAttribute("location")]
		public ArrayList Locations = new ArrayList();

		[XmlArrayAttribute("organizationalunits"), XmlArrayItemAttribute("organizationalunit")]
		public ArrayList OrgUnits = new ArrayList();

		[XmlArrayAttribute("jobtitles"), XmlArrayItemAttribute("jobtitle")]
		public ArrayList JobTitles = new ArrayList();

		[XmlArrayAttribute("phonenumbers"), XmlArrayItemAttribute("phonenumber")]
		public ArrayList PhoneNumbers = new ArrayList();

		[XmlElementAttribute("userid")]
		public int UserID;
		
		[XmlElementAttribute("firstname")]
		public string FirstName;
		
		[XmlElementAttribute("lastname")]
		public string LastName;
		
		[XmlElementAttribute("username")]
		public string UserName;
		
		[XmlElementAttribute("divisionid")]
		public int DivisionID;
		
		[XmlElementAttribute("divisionname")]
		public string DivisionName;

		/// <summary>
		/// Wrapper elements are written even for empty collections, for example
		/// "&lt;locations&gt;&lt;/locations&gt;", and children appear in list order.
		/// </summary>
		public override string ToString()
		{
			StringBuilder returnString = new StringBuilder();
			returnString.Append("<user>");
			returnString.Append("<userid>" + UserID + "</userid>");
			// SecurityElement.Escape replaces &, <, >, quotes and apostrophes with entities, so
			// "Smith & Co" is written as "Smith &amp; Co".
			returnString.Append("<firstname>" + System.Security.SecurityElement.Escape(FirstName) + "</firstname>");
			returnString.Append("<lastname>" + System.Security.SecurityElement.Escape(LastName) + "</lastname>");
			returnString.Append("<username>" + System.Security.SecurityElement.Escape(UserName) + "</username>");
			returnString.Append("<divisionid>" + DivisionID + "</divisionid>");
			returnString.Append("<divisionname>" + System.Security.SecurityElement.Escape(DivisionName) + "</divisionname>");

			returnString.Append("<locations>");
			foreach (Location location in Locations)
				returnString.Append(location.ToString());
			returnString.Append("</locations>");

			returnString.Append("<organizationalunits>");
			foreach (OrgUnit orgUnit in OrgUnits)
				returnString.Append(orgUnit.ToString());
			returnString.Append("</organizationalunits>");

			returnString.Append("<jobtitles>");
			foreach (JobTitle jobTitle in JobTitles)
				returnString.Append(jobTitle.ToString());
			returnString.Append("</jobtitles>");

			returnString.Append("<phonenumbers>");
			foreach (PhoneNumber phoneNumber in PhoneNumbers)
				returnString.Append(phoneNumber.ToString());
			returnString.Append("</phonenumbers>");

			returnString.Append("</user>");

			return returnString.ToString();
		}
    }
	
	[XmlRootAttribute("location")]
	public class Location
	{
		/// <summary>
		/// Holds LocationCode objects; the service fills it from the rows that share this
		/// LocationID.
		/// </summary>
		[XmlArrayAttribute("locationcodes"), XmlArrayItemAttribute("locationcode")]
		public ArrayList LocationCodes = new ArrayList();

		[XmlElementAttribute("locationid")]
		public int LocationID;
		
		[XmlElementAttribute("name")]
		public string Name;
		
		[XmlElementAttribute("streetaddress")]
		public string StreetAddress;
		
		[XmlElementAttribute("city")]
		public string City;

		[XmlElementAttribute("zipcode")]
		public string ZipCode;

		[XmlElementAttribute("phone")]
		public string Phone;

		[XmlElementAttribute("fax")]
		public string Fax;

		[XmlElementAttribute("tty")]
		public string TTY;

		/// <summary>
		/// Writes the location's fields and then its codes inside a locationcodes wrapper, which is
		/// present even when the list is empty.
		/// </summary>
		public override string ToString()
		{
			StringBuilder returnString = new StringBuilder();
			returnString.Append("<location>");
			returnString.Append("<locationid>" + LocationID + "</locationid>");
			returnString.Append("<name>" + System.Security.SecurityElement.Escape(Name) + "</name>");
			returnString.Append("<streetaddress>" + System.Security.SecurityElement.Escape(StreetAddress) + "</streetaddress>");
			returnString.Append("<city>" + System.Security.SecurityElement.Escape(City) + "</city>");
			// A null string field concatenates as an empty element such as "<zipcode></zipcode>".
			returnString.Append("<zipcode>" + ZipCode + "</zipcode>");
			returnString.Append("<phone>" + Phone + "</phone>");
			returnString.Append("<fax>" + Fax + "</fax>");
			returnString.Append("<tty>" + TTY + "</tty>");
			returnString.Append("<locationcodes>");
			foreach (LocationCode locationCode in LocationCodes)
				returnString.Append(locationCode.ToString());
			returnString.Append("</locationcodes>");
			returnString.Append("</location>");

			return returnString.ToString();
		}
	}

	[XmlRootAttribute("locationcode")]
	public class LocationCode
	{
		[XmlElementAttribute("code")]
		public string Code;

		[XmlElementAttribute("description")]
		public string Description;

		/// <summary>
		/// The service stores an empty string here when the database value is null.
		/// </summary>
		[XmlElementAttribute("propertycontrolcoordinatorid")]
		public string PropertyControlCoordinatorID;

		public override string ToString()
		{
			StringBuilder returnString = new StringBuilder();
			returnString.Append("<locationcode>");
			returnString.Append("<code>" + Code + "</code>");
			returnString.Append("<description>" + System.Security.SecurityElement.Escape(Description) + "</description>");
			returnString.Append("<propertycontrolcoordinatorid>" + PropertyControlCoordinatorID + "</propertycontrolcoordinatorid>");
			returnString.Append("</locationcode>");

			return returnString.ToString();
		}
    }

	/// <summary>
	/// The root name matches the item name that User uses for its organizationalunits array.
	/// </summary>
	[XmlRootAttribute("organizationalunit")]
	public class OrgUnit
	{
		[XmlElementAttribute("orgunitid")]
		public int OrgUnitID;
		
		[XmlElementAttribute("name")]
		public string Name;

		public override string ToString()
		{
			StringBuilder returnString = new StringBuilder();
			returnString.Append("<organizationalunit>");
			returnString.Append("<orgunitid>" + OrgUnitID + "</orgunitid>");
			returnString.Append("<name>" + System.Security.SecurityElement.Escape(Name) + "</name>");
			returnString.Append("</organizationalunit>");

			return returnString.ToString();
		}
	}

	[XmlRootAttribute("jobtitle")]
	public class JobTitle
	{
		[XmlElementAttribute("jobtitleid")]
		public int JobTitleID;
		
		[XmlElementAttribute("name")]
		public string Name;

		public override string ToString()
		{
			StringBuilder returnString = new StringBuilder();
			returnString.Append("<jobtitle>");
			returnString.Append("<jobtitleid>" + JobTitleID + "</jobtitleid>");
			returnString.Append("<name>" + System.Security.SecurityElement.Escape(Name) + "</name>");
			returnString.Append("</jobtitle>");

			return returnString.ToString();
		}
	}

	[XmlRootAttribute("phonenumber")]
	public class PhoneNumber
	{
		[XmlElementAttribute("phone")]
		public string Phone;

		[XmlElementAttribute("extension")]
		public string Extension;

		[XmlElementAttribute("phonetype")]
		public string PhoneType;

		/// <summary>
		/// Filled with Convert.ToBoolean, so it holds false only when the database value is false.
		/// </summary>
		[XmlElementAttribute("privatenumber")]
		public bool PrivateNumber;

		public override string ToString()
		{
			StringBuilder returnString = new StringBuilder();
			returnString.Append("<phonenumber>");
			returnString.Append("<phone>" + Phone + "</phone>");
			returnString.Append("<extension>" + Extension + "</extension>");
			returnString.Append("<phonetype>" + PhoneType + "</phonetype>");
			// Concatenating a bool writes "True" or "False" with a capital letter, while
			// XmlSerializer writes lowercase "true" and "false".
			returnString.Append("<privatenumber>" + PrivateNumber + "</privatenumber>");
			returnString.Append("</phonenumber>");

			return returnString.ToString();
		}
	}
}
