/*
 * Searches the staff directory by person, job title, org unit or location and binds the results
 * into one of four SqlRepeaters. A quick search comes from the "search" query-string key on a
 * first request and runs a person search during OnInit. On a postback, OnLoad restores the
 * dropdowns and text from the raw form and dispatches on the type dropdown. A non-person search
 * builds parameterised SQL whose WHERE clause ANDs a division filter, a region filter for
 * locations, and one LIKE per search word. One hit redirects to its link; none shows the
 * no-results placeholder.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using LanraZo.Code.Controls;

namespace LanraZo.Modules.StaffDirectory
{
	public class SearchStaff : LanraZoBaseUserControl
	{
		#region Declarations

		protected System.Web.UI.WebControls.DropDownList TypeDropDownList;
		protected CachedDropDownList DivisionDropDownList;
		protected System.Web.UI.WebControls.DropDownList RegionDropDownList;
		protected System.Web.UI.WebControls.TextBox SearchTextBox;
		protected System.Web.UI.WebControls.Button SearchButton;
		protected System.Web.UI.WebControls.PlaceHolder NoResultsPlaceHolder;
		protected SqlRepeater PersonRepeater;
		protected SqlRepeater JobTitleRepeater;
		protected SqlRepeater OrgUnitRepeater;
		protected SqlRepeater LocationRepeater;

		/// <summary>
		/// Query-string key whose presence on a first request triggers the quick person search.
		/// </summary>
		private const string QUICK_SEARCH_KEY = "search";

		#endregion

		#region OnInit

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// The division list is filled in OnInit, before the quick search reads its selected
			// value and before OnLoad matches posted values against its items.
			StaffDirectoryUtilities.InitializeDivisionDropDownList(DivisionDropDownList);
			if (PerformingQuickSearch())
			{
				// A quick search ignores the type dropdown and always searches people.
				SearchTextBox.Text = Request.QueryString[QUICK_SEARCH_KEY];
				PerformUserSearch();
			}

			StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(this.LanraZoUser, this.LanraZoSiteConfig);
		}

		#endregion

		#region OnLoad

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// PerformingQuickSearch is false on every postback, so this branch runs for each
			// postback.
			if (!PerformingQuickSearch() && IsPostBack)
			{
				// Values are read from Request by UniqueID; each posted value must match a list
				// item, because FindByValue returns null otherwise and setting Selected would
				// throw.
				TypeDropDownList.Items.FindByValue(Request[TypeDropDownList.UniqueID]).Selected = true;
				DivisionDropDownList.Items.FindByValue(Request[DivisionDropDownList.UniqueID]).Selected = true;
				SearchTextBox.Text = Request[SearchTextBox.UniqueID];
				
				PerformSearch();
			}
		}

		#endregion

		#region PerformingQuickSearch

		private bool PerformingQuickSearch()
		{
			// True only on a first request that carries the "search" key, even when its value is
			// empty.
			return (!IsPostBack && Request.QueryString[QUICK_SEARCH_KEY] != null);
		}

		#endregion

		#region PerformSearch

		private void PerformSearch()
		{
			// Any type value other than "Person" goes to the non-person search.
			if (TypeDropDownList.SelectedItem.Value == "Person")
				PerformUserSearch();
			else
				PerformNonUserSearch();
		}

		#endregion

		#region PerformUserSearch

		private void PerformUserSearch()
		{
			SearchStaffUtility.PerformUserSearch(DatabaseConnection, SearchTextBox.Text.Trim(), DivisionDropDownList.SelectedItem.Value, RegionDropDownList.SelectedItem.Value, false, PersonRepeater);
			
			// Zero rows shows the placeholder, exactly one redirects to that row's link, and two
			// or more leave the list on screen.
			if (PersonRepeater.Items.Count == 0)
				NoResultsPlaceHolder.Visible = true;
			else if (PersonRepeater.Items.Count == 1)
				PersonRepeater.RedirectToFirstVisibleLink();
		}

		#endregion

		#region PerformNonUserSearch

		private void PerformNonUserSearch()
		{
			// Variables
			SqlRepeater repeater = null;
			System.Text.StringBuilder sqlQuery = new System.Text.StringBuilder();
			string columnName = string.Empty;
			string orderByColumnName = string.Empty;
			PlaceHolder noResultsPlaceHolder;
			System.Collections.IList whereArray = new System.Collections.ArrayList();

			// Job titles and org units are searched and ordered on their own Name column and
			// filtered only by division.
			if (TypeDropDownList.SelectedItem.Value == "JobTitle")
			{
				columnName = "dbo.JobTitle.Name";
				orderByColumnName = "dbo.JobTitle.Name";
				repeater = JobTitleRepeater;
				repeater.Command = DatabaseConnection.CreateCommand();
				noResultsPlaceHolder = NoResultsPlaceHolder;
				sqlQuery.Append("SELECT\tdbo.JobTitle.JobTitleID, " +
										"\t\t\tdbo.JobTitle.Name AS JobTitleName, " +
										"\t\t\tdbo.Division.DivisionID, " +
										"\t\t\tdbo.Division.Name AS DivisionName " +
									"\tFROM\tdbo.JobTitle INNER JOIN dbo.Division ON (dbo.JobTitle.DivisionID = dbo.Division.DivisionID) ");

				if (DivisionDropDownList.SelectedItem.Value != string.Empty)
					whereArray.Add("dbo.JobTitle.DivisionID = @DivisionID");
			}
			else if (TypeDropDownList.SelectedItem.Value == "OrgUnit")
			{
				columnName = "dbo.OrgUnit.Name";
				orderByColumnName = "dbo.OrgUnit.Name";
				repeater = OrgUnitRepeater;
				repeater.Command = DatabaseConnection.CreateCommand();
				noResultsPlaceHolder = NoResultsPlaceHolder;
				sqlQuery.Append("\tSELECT\tdbo.OrgUnit.OrgUnitID, " +
										"\t\t\tdbo.OrgUnit.Name AS OrgUnitName, " +
										"\t\t\tdbo.Division.DivisionID, " +
										"\t\t\tdbo.Division.Name AS DivisionName " +
									"\tFROM\tdbo.OrgUnit INNER JOIN dbo.Division ON (dbo.OrgUnit.DivisionID = dbo.Division.DivisionID) ");

				if (DivisionDropDownList.SelectedItem.Value != string.Empty)
					whereArray.Add("dbo.OrgUnit.DivisionID = @DivisionID");
			}
			else
			{
				// The three location modes share LocationRepeater and the location SELECT, differ
				// only in the column matched by LIKE, and always sort by location name.
				if (TypeDropDownList.SelectedItem.Value == "Location")
				{
					columnName = "dbo.Location.Name";
					repeater = LocationRepeater;
				}
				else if (TypeDropDownList.SelectedItem.Value == "LocationCity")
				{
					columnName = "dbo.Location.City";
					repeater = LocationRepeater;
				}
				else if (TypeDropDownList.SelectedItem.Value == "LocationAddress")
				{
					columnName = "dbo.Location.StreetAddress";
					repeater = LocationRepeater; 
				}

				repeater.Command = DatabaseConnection.CreateCommand();
				orderByColumnName = "dbo.Location.Name";
				noResultsPlaceHolder = NoResultsPlaceHolder;
				sqlQuery.Append("\tSELECT\tdbo.Location.LocationID, " +
										"\t\t\tdbo.Location.Name AS LocationName, " +
										"\t\t\tdbo.Location.Phone, " +
										"\t\t\tdbo.Location.StreetAddress, " +
										"\t\t\tdbo.Location.SuiteNumber, " +
										"\t\t\tdbo.Location.City, " +
										"\t\t\tdbo.Location.ZipCode, " +
										"\t\t\tdbo.Division.DivisionID, " +
										"\t\t\tdbo.Division.Name AS DivisionName " +
									"\tFROM\tdbo.Location INNER JOIN dbo.Division ON (dbo.Location.DivisionID = dbo.Division.DivisionID) ");

				if (DivisionDropDownList.SelectedItem.Value != string.Empty)
					whereArray.Add("dbo.Location.DivisionID = @DivisionID");
				if (RegionDropDownList.SelectedItem.Value != string.Empty)
				{
					whereArray.Add("dbo.Location.Region = @Region");
					// @Region is added only here, next to its WHERE condition, so job-title and
					// org-unit queries never reference it.
					repeater.AddParameter("@Region", DbType.Int32, Convert.ToInt32(RegionDropDownList.SelectedItem.Value));
				}
			}
		
			repeater.UseStoredProcedure = false;

			// Split the search input up into individual words
			//
			string searchInput = SearchTextBox.Text.Trim().Replace(".", " ").Replace(",", " ").Replace("-", " ");
			string[] words = searchInput.Split(' ');
			for (int i = 0; i < words.Length; i++)
			{
				string word = words[i].Trim();
				if (word != string.Empty)
				{
					// Parameter names use the split index, so skipped empty words leave gaps
					// (@SearchInput0, @SearchInput2, @SearchInput3) but names stay unique. The
					// size of word.Length + 2 fits the two wildcards, as in "Paul" → "%Paul%",
					// size 6.
					repeater.AddParameter("@SearchInput" + i, DbType.AnsiString, "%" + word + "%", word.Length + 2);
					whereArray.Add(columnName + " LIKE @SearchInput" + i);
				}
			}

			// The first condition gets WHERE and the rest AND; with no division, region or words
			// there is no WHERE clause and every row of the joined tables is returned.
			for (int i = 0; i < whereArray.Count; i++)
			{
				if (i == 0)
					sqlQuery.Append(" WHERE " + (string)whereArray[i]);
				else
					sqlQuery.Append(" AND " + (string)whereArray[i]);
			}

			// The check here matches the one that added the division condition in each branch, so
			// @DivisionID exists exactly when the SQL references it.
			if (DivisionDropDownList.SelectedItem.Value != string.Empty)
				repeater.AddParameter("@DivisionID", DbType.Int32, Convert.ToInt32(DivisionDropDownList.SelectedItem.Value));
			
			sqlQuery.Append(" ORDER BY " + orderByColumnName + " ASC");
			
			repeater.SqlQuery = sqlQuery.ToString();
			repeater.DataBind();

			// Same rule as the person search: one result redirects, none shows the placeholder.
			if (repeater.Items.Count == 1)
				repeater.RedirectToFirstVisibleLink();
			else if (repeater.Items.Count == 0)
				noResultsPlaceHolder.Visible = true;
		}

		#endregion
		
		#region GetPhoneNumber

		/// <summary>
		/// Formats the phone for a bound row. When the person's Phone is DBNull it falls back to
		/// LocationPhone, or to an empty string if that is null too. Otherwise Utility.GetPhone
		/// receives Extension and PhoneType, and Convert.ToString turns a DBNull in those columns
		/// into an empty string.
		/// </summary>
		protected string GetPhoneNumber(object data)
		{
			IDataRecord dataRecord = data as IDataRecord;
			if (dataRecord == null)
				throw new ApplicationException("The parameter data is not an IDataRecord in the method GetPhoneNumber");

			if (Convert.IsDBNull(dataRecord["Phone"]))
				return (Convert.IsDBNull(dataRecord["LocationPhone"]) ? string.Empty : (string)dataRecord["LocationPhone"]);

			return Utility.GetPhone((string)dataRecord["Phone"], Convert.ToString(dataRecord["Extension"]), Convert.ToString(dataRecord["PhoneType"]));
		}

		#endregion
	}
}
