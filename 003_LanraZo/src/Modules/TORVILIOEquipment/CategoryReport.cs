/*
 * Lets a user filter equipment by equipment type, category, subcategory, location code and room
 * number, and lists the matches in a repeater. The category and subcategory lists depend on the
 * equipment type and category chosen. On every postback OnInit therefore refills them from the
 * posted values before the search handler reads the selections. Both queries run stored procedures
 * in the database named by the TORVILIOEquipmentDatabaseName setting, over the shared
 * DatabaseConnection.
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
	public class CategoryReport : LanraZoBaseUserControl
	{
		private string _database = ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
		protected System.Web.UI.WebControls.DropDownList EquipmentTypeDropDownList;
		protected System.Web.UI.WebControls.DropDownList CategoryTypeDropDownList;
		protected System.Web.UI.WebControls.DropDownList SubCategoryDropDownList;
		protected System.Web.UI.WebControls.Button SearchButton;
		protected System.Web.UI.WebControls.PlaceHolder NoMatchesPlaceHolder;
		protected System.Web.UI.WebControls.Repeater SearchResultsRepeater;
		protected System.Web.UI.WebControls.TextBox LocationCodeTextBox;
		protected System.Web.UI.WebControls.TextBox RoomNumberTextBox;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			SearchButton.Click += new EventHandler(SearchButton_Click);
			// During OnInit the dropdowns have not yet loaded posted data, so the raw form values
			// are read by UniqueID. Refilling the items this early lets ASP.NET restore the posted
			// selections against them afterwards.
			if(IsPostBack)
				GetCategoryAndSubCategoryInformation(Request.Form[EquipmentTypeDropDownList.UniqueID], Request.Form[CategoryTypeDropDownList.UniqueID]);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		private void GetCategoryAndSubCategoryInformation(string equipmentType, string categoryType)
		{
			SqlDataReader reader = null;
			
			try
			{
				SqlCommand command = DatabaseConnection.CreateCommand();
				
				command.CommandType = CommandType.StoredProcedure;
				// Prefixing the configured database name runs the procedure in that database
				// without changing the connection.
				command.CommandText = _database + ".dbo.GetCategoriesAndSubCategories";
				command.Parameters.Clear();
				
				// Form values missing from the post arrive as null and are sent as empty strings.
				command.Parameters.Add("@EquipmentType", SqlDbType.VarChar, 10).Value = equipmentType == null ? string.Empty : equipmentType;
				command.Parameters.Add("@CategoryType", SqlDbType.VarChar, 30).Value = categoryType == null ? string.Empty : categoryType;
				
				if(DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();
				
				// Two result sets come back: categories first, then subcategories after
				// NextResult. Without CloseConnection, closing the reader leaves the connection
				// open.
				reader = command.ExecuteReader();
				
				CategoryTypeDropDownList.Items.Clear();
				while(reader.Read())
					CategoryTypeDropDownList.Items.Add(new ListItem((string)reader["CategoryType"], (string)reader["CategoryType"]));
				
				reader.NextResult();
				
				SubCategoryDropDownList.Items.Clear();
				while(reader.Read())
					SubCategoryDropDownList.Items.Add(new ListItem((string)reader["SubCategoryType"], (string)reader["SubCategoryType"]));
			}
			finally
			{
				if(reader != null)
					reader.Close();
			}
		}
		
		private void SearchButton_Click(object sender, EventArgs e)
		{
			SqlDataReader reader = null;
			
			try
			{
				SqlCommand command = DatabaseConnection.CreateCommand();
				
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _database + ".dbo.GetEquipmentForCategorySubCategory";
				command.Parameters.Clear();
				
				command.Parameters.Add("@EquipmentType", SqlDbType.VarChar, 10).Value = EquipmentTypeDropDownList.SelectedItem.Value;
				command.Parameters.Add("@CategoryType", SqlDbType.VarChar, 30).Value = CategoryTypeDropDownList.SelectedItem.Value;
				// Empty subcategory, location and room inputs are sent as DBNull. Location and
				// room are trimmed first.
				command.Parameters.Add("@SubCategoryType", SqlDbType.VarChar, 30).Value = SubCategoryDropDownList.SelectedItem.Value == string.Empty ? DBNull.Value : (object)SubCategoryDropDownList.SelectedItem.Value;
				command.Parameters.Add("@LocationCode", SqlDbType.VarChar, 20).Value = LocationCodeTextBox.Text.Trim() == string.Empty ? DBNull.Value : (object)LocationCodeTextBox.Text.Trim();
				command.Parameters.Add("@RoomNumber", SqlDbType.VarChar, 20).Value = RoomNumberTextBox.Text.Trim() == string.Empty ? DBNull.Value : (object)RoomNumberTextBox.Text.Trim();

				if(DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();
				
				reader = command.ExecuteReader();
				
				SearchResultsRepeater.DataSource = reader;
				SearchResultsRepeater.DataBind();
				// The repeater is bound straight to the reader, so Items.Count is known only after
				// DataBind. The results and the no-matches message are never shown together.
				SearchResultsRepeater.Visible = SearchResultsRepeater.Items.Count != 0;
				NoMatchesPlaceHolder.Visible = SearchResultsRepeater.Items.Count == 0;
			}
			finally
			{
				if(reader != null)
					reader.Close();
			}
		}
	}
}
