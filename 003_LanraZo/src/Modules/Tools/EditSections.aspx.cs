/*
 * Lists a site's sections in an editable repeater and lets the user save, delete or add sections
 * through stored procedures. On the first request the table is filled from dbo.GetSections. On a
 * postback it is rebuilt from the posted form, and every row whose Save button was not posted is
 * reset to its Original values. Posted keys SaveN and DeleteN then act on row N. The add button
 * inserts a section, appends a row and creates its library folders. Each successful change removes
 * the cached section list, and the table is bound sorted by SectionID in OnPreRender, after all
 * the handlers have run.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web.UI.WebControls;
using LanraZo.Code.Controls;

namespace LanraZo.Modules.Tools
{
	public class EditSections : LanraZoBaseUserControl
	{
		protected System.Web.UI.WebControls.PlaceHolder CannotDeleteSectionPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder CannotAddSectionPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder ItemDoesNotExistPlaceHolder;
		protected System.Web.UI.WebControls.Repeater SectionRepeater;
		protected System.Web.UI.WebControls.TextBox SectionIDTextBox;
		protected System.Web.UI.WebControls.TextBox SectionNameTextBox;
		protected System.Web.UI.WebControls.TextBox ParentIDTextBox;
		protected System.Web.UI.WebControls.Button AddSectionButton;
		protected System.Web.UI.WebControls.CheckBox ShowInSearchCheckBox;

		// private member variables that encapsulate access to public properties
		private RequestFormDataTable _dataTable;
		/// <summary>
		/// Name of a section the database refused to delete; it stays empty otherwise.
		/// </summary>
		private string               _sectionToDelete;

		// instantiate/initialize the properties
		public EditSections()
		{
			this.SectionToDelete = String.Empty;

			// The Original columns keep the last saved Name and ShowInSearch, so OnLoad can throw
			// away edits in rows whose Save button was not pressed.
			this._dataTable = new RequestFormDataTable();

			this._dataTable.Columns.Add(new RequestFormDataColumn("SectionID", "SectionID", "SectionID", "id",    typeof(System.Int32),   false, null));
			this._dataTable.Columns.Add(new RequestFormDataColumn("Name",      "Name",      "Name",      "name",  typeof(System.String),  true,  null));
			this._dataTable.Columns.Add(new RequestFormDataColumn("OriginalName",      "Name",      "OriginalName",      String.Empty,  typeof(System.String),  false,  null));
			this._dataTable.Columns.Add(new RequestFormDataColumn("ParentID",  "ParentID",  "ParentID",  "parentid", typeof(System.Int32),   true,  null));
			this._dataTable.Columns.Add(new RequestFormDataColumn("ShowInSearch",  "ShowInSearch",  "ShowInSearch",  "showinsearch", typeof(System.Boolean),   false,  null));
			this._dataTable.Columns.Add(new RequestFormDataColumn("OriginalShowInSearch",  "ShowInSearch",  "OriginalShowInSearch", String.Empty, typeof(System.Boolean),   false,  null));
		}

		// Add event handlers
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// The Click handler runs after OnLoad, so any Save or Delete keys in the same post
			// have already been applied by then.
			this.AddSectionButton.Click += new EventHandler(this.AddSectionButton_Click);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// If on the first request, get the section information from the database.
			// Otherwise, initialize the DataTable instance from the information submitted with from the client
			if (!this.IsPostBack)
			{ this.GetSectionInformationFromDatabase(); }
			else
			{ this._dataTable.Initialize(Request.Form); }

			// Rows whose Save button was not posted go back to their Original values. For example,
			// if the user edits rows 0 and 2 but clicks Save2, only row 2 keeps its edit.
			for (int index = 0; index < _dataTable.Rows.Count; index++)
			{
				if (Request.Form["Save" + index] == null)
				{
					this._dataTable.Rows[index]["Name"] = this._dataTable.Rows[index]["OriginalName"];
					this._dataTable.Rows[index]["ShowInSearch"] = this._dataTable.Rows[index]["OriginalShowInSearch"];
				}
			}

			// The row index is the key's suffix, so "Delete3" acts on Rows[3] and "Save0" on
			// Rows[0]. A suffix that is not a number makes Convert.ToInt32 throw.
			foreach (string key in Request.Form.AllKeys)
			{
				if (key.StartsWith("Save"))
				{ this.SaveSection(this._dataTable.Rows[Convert.ToInt32(key.Substring("Save".Length))]); }
				else if (key.StartsWith("Delete"))
				{ this.DeleteSection(this._dataTable.Rows[Convert.ToInt32(key.Substring("Delete".Length))]); }
			}
		}

		/// <summary>
		/// Binding happens here, after OnLoad and the click handler, so saved, removed and added
		/// rows all appear in this response.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Add the data table to the repeater and bind it
			DataView view = new DataView(this._dataTable);
			view.Sort = "SectionID ASC";
			this.SectionRepeater.DataSource = view;
			this.SectionRepeater.DataBind();
		}

		/// <summary>
		/// The reader is closed in the finally block even if Initialize throws. The shared
		/// connection is opened only if it is closed, and it is not closed here.
		/// </summary>
		private void GetSectionInformationFromDatabase()
		{
			SqlDataReader dataReader = null;
			try
			{
				SqlCommand command = this.DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.GetSections";
				command.Parameters.Clear();
				command.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;

				if (this.DatabaseConnection.State == ConnectionState.Closed)
				{ this.DatabaseConnection.Open(); }

				dataReader = command.ExecuteReader();
				this._dataTable.Initialize(dataReader);
			}
			finally
			{
				if (dataReader != null)
				{ dataReader.Close(); }
			}
		}

		private void SaveSection(DataRow row)
		{
			// A name that is empty or only whitespace, such as "   ", is not saved. The row falls
			// back to its Original name and no database call is made.
			if (Convert.ToString(row["Name"]).Trim() == String.Empty)
			{ row["Name"] = row["OriginalName"]; }
			else
			{
				SqlCommand command = this.DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.SaveSection";
				command.Parameters.Clear();
				command.Parameters.Add("@SectionID",   SqlDbType.Int).Value = Convert.ToInt32(row["SectionID"]);
				command.Parameters.Add("@ParentID",    SqlDbType.Int).Value = row["ParentID"];
				command.Parameters.Add("@SiteID",      SqlDbType.Int).Value = this.LanraZoPage.SiteID;
				command.Parameters.Add("@Name",        SqlDbType.VarChar, 100).Value = Convert.ToString(row["Name"]).Trim();
				command.Parameters.Add("@ShowInSearch",        SqlDbType.Bit).Value = Convert.ToBoolean(row["ShowInSearch"]);
				
				if (this.DatabaseConnection.State == ConnectionState.Closed)
				{ this.DatabaseConnection.Open(); }

				command.ExecuteNonQuery();
				// After a successful save the Original columns take the new values, so later
				// postbacks revert to what was saved rather than to the older name.
				row["OriginalName"] = row["Name"];
				row["OriginalShowInSearch"] = row["ShowInSearch"];
				this.DeleteCachedSectionInformation();
			}
		}

		private void DeleteSection(DataRow row)
		{
			SqlCommand command = this.DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.DeleteSection";
			command.Parameters.Clear();
			command.Parameters.Add("@SiteID",    SqlDbType.Int).Value = this.LanraZoPage.SiteID;
			command.Parameters.Add("@SectionID", SqlDbType.Int).Value = Convert.ToInt32(row["SectionID"]);
			SqlParameter wasSectionDeleted = command.Parameters.Add("@WasSectionDeleted", SqlDbType.Bit);
			wasSectionDeleted.Direction = ParameterDirection.Output;

			if (this.DatabaseConnection.State == ConnectionState.Closed)
			{ this.DatabaseConnection.Open(); }

			command.ExecuteNonQuery();


			// On refusal the row stays in the table, its name goes into SectionToDelete, and the
			// cannot-delete message is shown.
			if (Convert.ToBoolean(wasSectionDeleted.Value) == false)
			{
				this.SectionToDelete = Convert.ToString(row["Name"]);
				this.CannotDeleteSectionPlaceHolder.Visible = true;
			}
			else
			{
				// The row is dropped from the in-memory table too, so the repeater no longer shows
				// it.
				this._dataTable.Rows.Remove(row);
				this.DeleteCachedSectionInformation();
			}
		}

		private void AddSectionButton_Click(object sender, EventArgs e)
		{
			// We cannot create a section with an ID of an item that doesn't exist.
			LanraZoItem associatedItem = LanraZoItem.GetLanraZoItem(Utility.GetInt(this.SectionIDTextBox.Text), this.LanraZoPage.SiteID, this.LanraZoPage);
			// If the item does not exist, only the message is shown and nothing is inserted.
			if (!associatedItem.Exists)
			{
				this.ItemDoesNotExistPlaceHolder.Visible = true;
				return;
			}
			// We also need to make sure the section ID hasn't been used for a section
			// Execute the proc to create a new Section.  Check the SectionAlreadyExists
			// output parameter to see if we need to show the error label or not.
			SqlCommand command = this.DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.InsertSection";
			command.Parameters.Clear();
			command.Parameters.Add("@SiteID",      SqlDbType.Int).Value = this.LanraZoPage.SiteID;
			// A blank or non-integer parent ID is sent as DBNull, so the section is added without
			// a parent.
			command.Parameters.Add("@ParentID",    SqlDbType.Int).Value = Utility.IsInt(this.ParentIDTextBox.Text) ? (object)Convert.ToInt32(this.ParentIDTextBox.Text) : DBNull.Value;
			command.Parameters.Add("@SectionID",   SqlDbType.Int).Value = Convert.ToInt32(this.SectionIDTextBox.Text);
			command.Parameters.Add("@Name",        SqlDbType.VarChar, 100).Value = this.SectionNameTextBox.Text.Trim();
			command.Parameters.Add("@ShowInSearch",        SqlDbType.Int).Value = this.ShowInSearchCheckBox.Checked;
			SqlParameter isSectionIDBeingUsed = command.Parameters.Add("@IsSectionIDBeingUsed", SqlDbType.Bit);
			isSectionIDBeingUsed.Direction = ParameterDirection.Output;

			if (this.DatabaseConnection.State == ConnectionState.Closed)
			{ this.DatabaseConnection.Open(); }

			command.ExecuteNonQuery();

			// The @IsSectionIDBeingUsed output bit is true when the ID already belongs to a
			// section. In that case no row is added and no folders are created.
			if (Convert.ToBoolean(isSectionIDBeingUsed.Value) == true)
			{ this.CannotAddSectionPlaceHolder.Visible = true;}
			else
			{
				// Name and OriginalName are set to the same trimmed text, so the reset in OnLoad
				// on the next postback does not undo the new row.
				DataRow newRow = this._dataTable.NewRow();
				newRow["SectionID"] = Convert.ToInt32(this.SectionIDTextBox.Text);
				newRow["ParentID"] = Utility.IsInt(this.ParentIDTextBox.Text) ? (object)Convert.ToInt32(this.ParentIDTextBox.Text) : DBNull.Value;
				newRow["Name"] = this.SectionNameTextBox.Text.Trim();
				newRow["OriginalName"] = this.SectionNameTextBox.Text.Trim();
				newRow["ShowInSearch"] = this.ShowInSearchCheckBox.Checked;
				newRow["OriginalShowInSearch"] = this.ShowInSearchCheckBox.Checked;
				this._dataTable.Rows.Add(newRow);
				
				// Create section-specific folders
				if (!Directory.Exists(Server.MapPath("/" + System.Configuration.ConfigurationSettings.AppSettings["LibraryPath"] + "/" + SectionIDTextBox.Text + "/images")))
				{ Directory.CreateDirectory(Server.MapPath("/" + System.Configuration.ConfigurationSettings.AppSettings["LibraryPath"] + "/" + SectionIDTextBox.Text + "/images")); }

				// Two folders are made for the new section, each only if it is missing:
				// /{LibraryPath}/{id}/images just above and /{LibraryPath}/{id}/documents here.
				// For section 12 that gives /{LibraryPath}/12/images and
				// /{LibraryPath}/12/documents.
				if (!Directory.Exists(Server.MapPath("/" + System.Configuration.ConfigurationSettings.AppSettings["LibraryPath"] + "/" + SectionIDTextBox.Text + "/documents")))
				{ Directory.CreateDirectory(Server.MapPath("/" + System.Configuration.ConfigurationSettings.AppSettings["LibraryPath"] + "/" + SectionIDTextBox.Text + "/documents")); }
				
				// clear out the add section textboxes
				this.SectionIDTextBox.Text = String.Empty;
				this.SectionNameTextBox.Text = String.Empty;
				this.ParentIDTextBox.Text = String.Empty;
				// The add form is emptied for the next entry, with the show-in-search box set back
				// to checked.
				this.ShowInSearchCheckBox.Checked = true;

				this.DeleteCachedSectionInformation();
			}
		}

		private void DeleteCachedSectionInformation()
		{
			// The cache key is built as "Site" + SiteID + "SectionsToShowInSearch"; for site 4
			// that is "Site4SectionsToShowInSearch".
			this.Cache.Remove("Site" + this.LanraZoItem.SiteID + "SectionsToShowInSearch");
		}

		// public properties
		public string SectionToDelete
		{
			// Starts as String.Empty from the constructor and is set only by DeleteSection when
			// the delete is refused.
			get { return this._sectionToDelete; }
			set { this._sectionToDelete = value; }
		}
	}
}
