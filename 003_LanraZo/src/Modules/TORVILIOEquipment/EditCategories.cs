/*
 * Edits the category names of one equipment type through a repeater. The working list _categories
 * is loaded from the database on first view or on a type change, and on other postbacks it is
 * rebuilt from the posted OldCategory fields. Each request therefore restores the list before
 * applying any Save or Delete actions found in the form keys. Each change goes to a stored
 * procedure that reports through an output parameter whether it took effect, and the list is
 * re-sorted and rebound afterwards.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.TORVILIOEquipment
{	
	public class EditCategories : LanraZoBaseUserControl
	{
		private string _database = ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
		/// <summary>
		/// Category names shown in the repeater; rebuilt on every request.
		/// </summary>
		private System.Collections.ArrayList _categories;
		protected System.Web.UI.WebControls.Repeater CategoryRepeater;
		protected System.Web.UI.WebControls.TextBox NewCategoryTextBox;
		protected System.Web.UI.WebControls.Button AddNewCategoryButton;
		protected System.Web.UI.WebControls.PlaceHolder CategoryIsNotUniquePlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder CategoryIsBeingUsedPlaceHolder;
		protected System.Web.UI.HtmlControls.HtmlInputHidden CategoryToDeleteHiddenValue;
		protected System.Web.UI.WebControls.Button ConfirmDeleteButton;
		protected System.Web.UI.WebControls.DropDownList EquipmentTypeDropDownList;
		protected System.Web.UI.WebControls.Button SelectEquipmentTypeButton;
		protected System.Web.UI.WebControls.Button DoneEditingButton;

		public EditCategories()
		{
			_categories = new System.Collections.ArrayList();			
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			AddNewCategoryButton.Click += new EventHandler(AddNewCategoryButton_Click);
			ConfirmDeleteButton.Click += new EventHandler(ConfirmDeleteButton_Click);
			SelectEquipmentTypeButton.Click += new EventHandler(SelectEquipmentTypeButton_Click);
			DoneEditingButton.Click += new System.EventHandler(DoneEditingButton_Click);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			
			if(!IsPostBack)
				GetCategoriesFromDatabase();
			else
				GetCategoriesFromFormCollection();
			
			// Posted keys carry a suffix: Save3 pairs with OldCategory3 and Category3. key.Replace
			// strips every occurrence of Save or Delete to get that suffix. A successful save
			// replaces the old name in the list, and a rejected one shows the not-unique message.
			foreach(string key in Request.Form.AllKeys)
				if(key.StartsWith("Save"))
				{
					if(SaveCategory(Request.Form["OldCategory" + key.Replace("Save", string.Empty)], Request.Form["Category" + key.Replace("Save", string.Empty)]))
						_categories[_categories.IndexOf(Request.Form["OldCategory" + key.Replace("Save", string.Empty)])] = Request.Form["Category" + key.Replace("Save", string.Empty)];
					else
						CategoryIsNotUniquePlaceHolder.Visible = true;					
				}
				else if(key.StartsWith("Delete"))
				{
					if(DeleteCategory(Request.Form["OldCategory" + key.Replace("Delete", string.Empty)], true))
						_categories.Remove(Request.Form["OldCategory" + key.Replace("Delete", string.Empty)]);
					else
					{
						// A category still in use is not deleted. Its name is kept in the hidden
						// field so ConfirmDeleteButton can delete it without the check.
						CategoryIsBeingUsedPlaceHolder.Visible = true;					
						CategoryToDeleteHiddenValue.Value = Request.Form["OldCategory" + key.Replace("Delete", string.Empty)];
					}
				}
				
			// Binding here shows the Save and Delete results. Click handlers run after OnLoad, so
			// each of them rebinds on its own.
			BindCategories();
		}

		private void BindCategories()
		{
			_categories.Sort();

			CategoryRepeater.DataSource = _categories;
			CategoryRepeater.DataBind();
		}

		private void GetCategoriesFromDatabase()
		{
			_categories.Clear();

			SqlDataReader reader = null;
			
			try
			{
				SqlCommand command = DatabaseConnection.CreateCommand();
				
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _database + ".dbo.GetAllCategories";
				command.Parameters.Clear();
				
				command.Parameters.Add("@EquipmentType", SqlDbType.VarChar, 10).Value = EquipmentTypeDropDownList.SelectedItem.Value;
				
				if(DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();
				
				reader = command.ExecuteReader(CommandBehavior.CloseConnection);
		
				while(reader.Read())
					if((string)reader["CategoryType"] != string.Empty)
						_categories.Add((string)reader["CategoryType"]);
			}
			finally
			{
				if(reader != null)
					reader.Close();
			}
		}

		private void GetCategoriesFromFormCollection()
		{
			_categories.Clear();

			// Only posted OldCategory fields are read, so names typed but not saved are not kept.
			foreach(string key in Request.Form.AllKeys)
				if(key.StartsWith("OldCategory"))
					_categories.Add(Request.Form[key]);
		}

		private bool SaveCategory(string oldCategoryName, string newCategoryName)
		{
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.SaveCategory";
			command.Parameters.Clear();
			
			// A null old name, as passed by AddNewCategoryButton_Click, is sent as DBNull; this is
			// how a new category is saved.
			command.Parameters.Add("@OldCategoryType", SqlDbType.VarChar, 30).Value = oldCategoryName == null ? DBNull.Value : (object)oldCategoryName;
			command.Parameters.Add("@CategoryType", SqlDbType.VarChar, 30).Value = newCategoryName.Trim();
			command.Parameters.Add("@EquipmentType", SqlDbType.VarChar, 10).Value = EquipmentTypeDropDownList.SelectedItem.Value;
			
			SqlParameter isCategoryTypeUniqueParam = command.Parameters.Add("@IsCategoryTypeUnique", SqlDbType.Bit);
			isCategoryTypeUniqueParam.Direction = ParameterDirection.Output;

			if(DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();
					
			command.ExecuteNonQuery();
			
			// The procedure must set the output parameter, because a DBNull value would make the
			// bool cast throw.
			return (bool)isCategoryTypeUniqueParam.Value;
		}
		
		private bool DeleteCategory(string categoryToDelete, bool checkForCategoryBeingUsed)
		{
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.DeleteCategory";
			command.Parameters.Clear();
			
			command.Parameters.Add("@CategoryType", SqlDbType.VarChar, 30).Value = categoryToDelete.Trim();
			// With checkForCategoryBeingUsed false, as from the confirm button, the in-use check
			// is not requested.
			command.Parameters.Add("@CheckForCategoryBeingUsed", SqlDbType.Bit).Value = checkForCategoryBeingUsed;
			command.Parameters.Add("@EquipmentType", SqlDbType.VarChar, 10).Value = EquipmentTypeDropDownList.SelectedItem.Value;
			
			SqlParameter wasCategoryDeletedParam = command.Parameters.Add("@WasCategoryDeleted", SqlDbType.Bit);
			wasCategoryDeletedParam.Direction = ParameterDirection.Output;

			if(DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();
					
			command.ExecuteNonQuery();
			
			return (bool)wasCategoryDeletedParam.Value;
		}

		private void AddNewCategoryButton_Click(object sender, EventArgs e)
		{
			// Blank input is ignored. On success the name is added only if it is not already
			// listed, and the box is cleared.
			if(NewCategoryTextBox.Text.Trim() == string.Empty)
				return;

			if(SaveCategory(null, NewCategoryTextBox.Text.Trim()))
			{
				if(!_categories.Contains(NewCategoryTextBox.Text.Trim()))
					_categories.Add(NewCategoryTextBox.Text.Trim());

				NewCategoryTextBox.Text = string.Empty;
				BindCategories();
			}
			else
				CategoryIsNotUniquePlaceHolder.Visible = true;
		}

		private void ConfirmDeleteButton_Click(object sender, EventArgs e)
		{
			// The procedure's result is ignored, and the name is removed from the list either way.
			DeleteCategory(CategoryToDeleteHiddenValue.Value, false);
			_categories.Remove(CategoryToDeleteHiddenValue.Value);
			BindCategories();
		}

		private void SelectEquipmentTypeButton_Click(object sender, EventArgs e)
		{
			// Reloads categories for the newly selected equipment type, replacing the list rebuilt
			// from the form.
			GetCategoriesFromDatabase();
			BindCategories();
		}

		private void DoneEditingButton_Click(object sender, System.EventArgs e)
		{
			Response.Redirect(this.LanraZoPage.GetUrl("TORVILIOEquipment", "SearchEquipment", false));			
		}
	}
}
