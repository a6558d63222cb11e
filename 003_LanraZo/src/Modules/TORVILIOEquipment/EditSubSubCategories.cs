/*
 * User control that lists, renames, adds and deletes the subcategories of one category, with the
 * equipment type and category taken from the query string. The working list is _subCategories. On
 * the first request it is read from the database; on postbacks it is rebuilt from the posted
 * OldSubCategory fields. OnLoad then scans the posted keys for Save and Delete buttons carrying a
 * row suffix, calls the matching procedure and updates the list. The add, confirm-delete and done
 * handlers run after OnLoad, work on that same list and rebind it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace LanraZo.Modules.TORVILIOEquipment
{
	/// <summary>
	///		Summary description for EditSubSubCategories.
	/// </summary>
	public class EditSubSubCategories : LanraZoBaseUserControl		
	{
		protected Repeater SubCategoryRepeater;
		protected TextBox NewSubCategoryTextBox;
		protected Button AddNewSubCategoryButton;
		protected PlaceHolder SubCategoryIsNotUniquePlaceHolder;
		protected PlaceHolder SubCategoryIsBeingUsedPlaceHolder;
		/// <summary>
		/// Holds a subcategory whose delete was refused because it is in use, so
		/// ConfirmDeleteButton can delete it without that check.
		/// </summary>
		protected HtmlInputHidden SubCategoryToDeleteHiddenValue;
		protected Button ConfirmDeleteButton;
		protected Button DoneEditingButton;

		/// <summary>
		/// Subcategory names as strings, sorted each time they are bound.
		/// </summary>
		private ArrayList _subCategories;
		private string _database = System.Configuration.ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];
		public EditSubSubCategories()
		{
			_subCategories = new ArrayList();
		}


		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			AddNewSubCategoryButton.Click += new EventHandler(AddNewSubCategoryButton_Click);
			ConfirmDeleteButton.Click += new EventHandler(ConfirmDeleteButton_Click);
			DoneEditingButton.Click += new EventHandler(DoneEditingButton_Click);
		}


		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// figure out what happened on the last trip
			if (!IsPostBack)
				GetSubCategoriesFromDatabase();
			else
				GetSubCategoriesFromFormCollection();

			// determine if user wants to edit or delete something
			foreach(string key in Request.Form.AllKeys)
			{
				// The key suffix names the row. For example, "Save3" gives "3", and the code reads
				// "OldSubCategory3" for the current name and "SubCategory3" for the new one. On
				// success, the old name in the list is replaced at its index.
				if (key.StartsWith("Save"))
				{
					if ( SaveSubCategory(
						Request.Form["OldSubCategory" + key.Replace("Save", string.Empty)],
						Request.Form["SubCategory" + key.Replace("Save", string.Empty)]))
						this._subCategories[_subCategories.IndexOf(Request.Form["OldSubCategory" + key.Replace("Save", string.Empty)])] = Request.Form["SubCategory" + key.Replace("Save", string.Empty)];
					else
						this.SubCategoryIsNotUniquePlaceHolder.Visible = true;
				}
				else if (key.StartsWith("Delete"))
				{
					// The first delete checks whether the subcategory is in use. If it is not
					// deleted, the name is kept in the hidden field and a message is shown so the
					// user can confirm.
					if (DeleteSubCategory(Request.Form["OldSubCategory" + key.Replace("Delete", string.Empty)], true))
						_subCategories.Remove(Request.Form["OldSubCategory" + key.Replace("Delete", string.Empty)]);
					else
					{
						SubCategoryIsBeingUsedPlaceHolder.Visible = true;
						this.SubCategoryToDeleteHiddenValue.Value = Request.Form["OldSubCategory" + key.Replace("Delete", string.Empty)];
					}
				}
			}


			BindSubCategories();

			// Appends the category from the query string to the page title.
			LanraZoPage.PageTitle += this.Request.QueryString["Category"];
		}

		private void BindSubCategories()
		{
			_subCategories.Sort();
			this.SubCategoryRepeater.DataSource = _subCategories;
			this.SubCategoryRepeater.DataBind();
		}

		/// <summary>
		/// Loads the subcategories for the query-string equipment type and category, skipping empty
		/// names.
		/// </summary>
		private void GetSubCategoriesFromDatabase()
		{
			_subCategories.Clear();

			SqlDataReader reader = null;
			try
			{
				SqlCommand command = this.DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _database + ".dbo.GetAllSubCategories";
				command.Parameters.Clear();
				command.Parameters.Add("@EquipmentType", SqlDbType.Char, 30).Value = this.Request.QueryString["EquipmentType"];
				command.Parameters.Add("@CategoryType", SqlDbType.Char, 30).Value = this.Request.QueryString["Category"];

				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();
				
				reader = command.ExecuteReader(CommandBehavior.SingleResult);
				while(reader.Read())
				{
					if ((string)reader["SubCategoryType"] != string.Empty)
						_subCategories.Add((string)reader["SubCategoryType"]);
				}
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		/// <summary>
		/// Rebuilds the list from every posted field whose key starts with "OldSubCategory", in
		/// posted order; BindSubCategories sorts it afterwards.
		/// </summary>
		private void GetSubCategoriesFromFormCollection()
		{
			_subCategories.Clear();

			foreach(string key in Request.Form.AllKeys)
			{
				if (key.StartsWith("OldSubCategory"))
					_subCategories.Add(Request.Form[key]);
			}

		}

		/// <summary>
		/// A null old name is sent as a database null, which AddNewSubCategoryButton_Click uses to
		/// add a new entry. The new name is trimmed. Returns the procedure's uniqueness flag.
		/// </summary>
		private bool SaveSubCategory(string oldSubCategoryName, string newSubCategoryName)
		{
			SqlCommand command = this.DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.SaveSubCategory";
			command.Parameters.Clear();
			command.Parameters.Add("@OldSubCategoryType", SqlDbType.Char,30).Value = oldSubCategoryName == null ? Convert.DBNull : oldSubCategoryName;
			command.Parameters.Add("@SubCategoryType", SqlDbType.Char,30).Value = newSubCategoryName.Trim();
			command.Parameters.Add("@CategoryType", SqlDbType.Char,30).Value = this.Request.QueryString["Category"];
			command.Parameters.Add("@EquipmentType", SqlDbType.Char,10).Value = this.Request.QueryString["EquipmentType"];

			SqlParameter isSubCategoryTypeUniqueParameter = command.Parameters.Add("@IsSubCategoryTypeUnique", SqlDbType.Bit);
			isSubCategoryTypeUniqueParameter.Direction = ParameterDirection.Output;

			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();
			
			command.ExecuteNonQuery();

			return (bool)isSubCategoryTypeUniqueParameter.Value;
		}

		/// <summary>
		/// Returns the procedure's flag saying whether the row was deleted. With the check off, the
		/// procedure is asked to delete without testing whether the subcategory is in use.
		/// </summary>
		private bool DeleteSubCategory(string categoryToDelete, bool checkForSubCategoryBeingUsed)
		{
			SqlCommand command = this.DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.DeleteSubCategory";
			command.Parameters.Clear();
			command.Parameters.Add("@SubCategoryType", SqlDbType.Char,30).Value = categoryToDelete.Trim();
			command.Parameters.Add("@CategoryType", SqlDbType.Char,30).Value = this.Request.QueryString["Category"];
			command.Parameters.Add("@EquipmentType", SqlDbType.Char,10).Value = this.Request.QueryString["EquipmentType"];
			command.Parameters.Add("@CheckForSubCategoryBeingUsed", SqlDbType.Bit).Value = checkForSubCategoryBeingUsed;

			SqlParameter wasCategoryDeletedParameter = command.Parameters.Add("@WasSubCategoryDeleted", SqlDbType.Bit);
			wasCategoryDeletedParameter.Direction = ParameterDirection.Output;

			if (DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();

			command.ExecuteNonQuery();

			return (bool)wasCategoryDeletedParameter.Value;
		}
	



		/// <summary>
		/// Blank input is ignored. After a successful save, the name is added to the list only if
		/// it is not already there, then the box is cleared and the list rebound.
		/// </summary>
		private void AddNewSubCategoryButton_Click(object sender, EventArgs e)
		{
			if (this.NewSubCategoryTextBox.Text.Trim() == string.Empty)
				return;

			if (SaveSubCategory(null, this.NewSubCategoryTextBox.Text.Trim()))
			{
				if (!_subCategories.Contains(this.NewSubCategoryTextBox.Text.Trim()))
					_subCategories.Add(this.NewSubCategoryTextBox.Text.Trim());
				this.NewSubCategoryTextBox.Text = string.Empty;
				this.BindSubCategories();
			}
			else
				this.SubCategoryIsNotUniquePlaceHolder.Visible = true;
		}

		/// <summary>
		/// Deletes the remembered subcategory without the usage check, drops it from the list and
		/// rebinds.
		/// </summary>
		private void ConfirmDeleteButton_Click(object sender, EventArgs e)
		{
			DeleteSubCategory(this.SubCategoryToDeleteHiddenValue.Value, false);
			_subCategories.Remove(this.SubCategoryToDeleteHiddenValue.Value);
			BindSubCategories();
		}

		private void DoneEditingButton_Click(object sender, EventArgs e)
		{
			// Returns to the category editing page.
			Response.Redirect(LanraZoPage.GetUrl("TORVILIOEquipment", "EditCategories", false));
		}
	}
}
