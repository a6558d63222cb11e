/*
 * Lists staff divisions and lets an authority-5 user add, rename, change the default authority of,
 * or delete them. Their state lives in a RequestFormDataTable. On the first request the table is
 * filled from dbo.GetDivisions, and on postbacks it is rebuilt from the posted form. OnLoad
 * reverts unsaved edits and acts on any posted SaveN or DeleteN key. The add button's handler runs
 * later in the same postback, and OnPreRender binds the final table to the repeater. Each
 * successful change drops the "Division" cache entry.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using RequestFormDataTable=LanraZo.Code.Controls.RequestFormDataTable;
using RequestFormDataColumn=LanraZo.Code.Controls.RequestFormDataColumn;
using LanraZoBaseUserControl=LanraZo.LanraZoBaseUserControl;

namespace LanraZo.Modules.StaffDirectory {
	public class EditDivision : LanraZoBaseUserControl {
		protected PlaceHolder				NotAuthorizedToEditPlaceHolder;
		protected PlaceHolder				AuthorizedToEditPlaceHolder;
		protected PlaceHolder				CannotDeleteDivision;
		protected PlaceHolder				CannotAddDivision;
		protected Repeater					DivisionRepeater;
		protected TextBox					DivisionIDTextBox;
		protected TextBox					DivisionNameTextBox;
		protected DropDownList				DefaultAuthorityDropDownList;
		protected Button					AddDivisionButton;
		
		private	RequestFormDataTable			_dataTable;
		/// <summary>
		/// Name of a division the database refused to delete. It is exposed through
		/// DivisionToDelete.
		/// </summary>
		private string			_staffDirectoryDivisionToDelete;


		public EditDivision() {
			DivisionToDelete = string.Empty;

			_dataTable = new RequestFormDataTable();
			_dataTable.Columns.Add(new RequestFormDataColumn("DivisionID",				"DivisionID",							"DivisionID",			"id",					typeof(int),	false,	null));
			_dataTable.Columns.Add(new RequestFormDataColumn("Name",					"Name",									"Name",					"name",					typeof(string),	true,	null));
			// The Original* columns hold the last saved values. Unsaved edits are reverted to
			// them, and blank names fall back to them.
			_dataTable.Columns.Add(new RequestFormDataColumn("OriginalName",			"Name",									"OriginalName",			string.Empty,			typeof(string),	false,	null));
			_dataTable.Columns.Add(new RequestFormDataColumn("DefaultAuthority",		"DefaultStaffDirectoryAuthorityID",		"DefaultAuthority",		"defaultauthority",		typeof(int),	false,	null));
			_dataTable.Columns.Add(new RequestFormDataColumn("OriginalDefaultAuthority","DefaultStaffDirectoryAuthorityID",		"OriginalDefaultAuthority",	string.Empty,			typeof(int),	false,	null));
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			AddDivisionButton.Click += new EventHandler(AddDivisionButton_Click);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			// Authority is computed three times. Below 5 the page shows the not-authorized panel
			// and stops, and only exactly 5 shows the edit panel.
			NotAuthorizedToEditPlaceHolder.Visible =
				StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) < 5;

			AuthorizedToEditPlaceHolder.Visible =
				StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) == 5;

			if(StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) < 5)
				return;

			if (!IsPostBack)
				GetDivisionInformationFromDatabase();
			else
				_dataTable.Initialize(Request.Form);

			// Row N keeps its posted edits only when the SaveN button was posted. Every other row
			// is reset to its Original values, so typing in several rows and saving one saves just
			// that row.
			for (int divisionId = 0; divisionId < _dataTable.Rows.Count; divisionId++) {
				if (Request.Form["Save" + divisionId] == null) {
					_dataTable.Rows[divisionId]["Name"] = _dataTable.Rows[divisionId]["OriginalName"];
					_dataTable.Rows[divisionId]["DefaultAuthority"] = _dataTable.Rows[divisionId]["OriginalDefaultAuthority"];
				}
			}

			foreach (string key in Request.Form.AllKeys) {
				if (key.StartsWith("Save")) {
					// The number after "Save" or "Delete" is used as the row's position in
					// _dataTable.Rows, not as a DivisionID. For example, "Delete2" deletes the
					// third row.
					SaveDivision(_dataTable.Rows[Convert.ToInt32(key.Substring("Save".Length))]);
				}
				else if (key.StartsWith("Delete")) {
					DeleteDivision(_dataTable.Rows[Convert.ToInt32(key.Substring("Delete".Length))]);
				}
			}
		}

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);

			// Binding here, after the click handlers, makes rows added or removed in this postback
			// appear. The view sorts by DivisionID without reordering the table itself.
			DataView dataView = new DataView(_dataTable);
			dataView.Sort = "DivisionID ASC";
			DivisionRepeater.DataSource = dataView;
			DivisionRepeater.DataBind();
		}

		private void GetDivisionInformationFromDatabase() {
			SqlDataReader reader = null;

			try {
				SqlCommand command = DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.GetDivisions";
				command.Parameters.Clear();

				if(DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();
				reader = command.ExecuteReader();
				_dataTable.Initialize(reader);
			}
			finally {
				if(reader != null)
					reader.Close();
			}
		}

		private void SaveDivision(DataRow row) {
			// A blank or all-space name skips the database and restores the original name.
			if (Convert.ToString(row["Name"]).Trim() == string.Empty)
				row["Name"] = row["OriginalName"]; // revert back to original if blank
			else {
				SqlCommand command = DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.SaveDivision";
				command.Parameters.Clear();
				command.Parameters.Add("@DivisionID", SqlDbType.Int).Value = Convert.ToInt32(row["DivisionID"]);
				command.Parameters.Add("@Name", SqlDbType.NVarChar, 100).Value = Convert.ToString(row["Name"]).Trim();
				command.Parameters.Add("@DefaultStaffDirectoryAuthorityID", SqlDbType.Int).Value = Convert.ToInt32(row["DefaultAuthority"]);

				if(DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();
				command.ExecuteNonQuery();

				// Copying into the Original columns makes this save the new baseline for later
				// reverts.
				row["OriginalName"] = row["Name"];
				row["OriginalDefaultAuthority"] = row["DefaultAuthority"];

				DeleteCachedDivisionInformation();
			}
		}

		private void DeleteDivision(DataRow row) {
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.DeleteDivision";
			command.Parameters.Clear();
			command.Parameters.Add("@DivisionID", SqlDbType.Int).Value = Convert.ToInt32(row["DivisionID"]);
			SqlParameter spOutput = command.Parameters.Add("@WasDivisionDeleted", SqlDbType.Bit);
			spOutput.Direction = ParameterDirection.Output;

			if(DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();
			command.ExecuteNonQuery();

			// The stored procedure reports through the output bit whether it deleted the division.
			// On false the row stays and the name is recorded for the message.
			if(!Convert.ToBoolean(spOutput.Value)) { // the division was not deleted
				DivisionToDelete = Convert.ToString(row["Name"]);
				CannotDeleteDivision.Visible = true;
			}
			else {
				_dataTable.Rows.Remove(row);
				DeleteCachedDivisionInformation();
			}
		}

		public string DivisionToDelete {
			get { return _staffDirectoryDivisionToDelete; }
			set { _staffDirectoryDivisionToDelete = value; }
		}

		private void AddDivisionButton_Click(object sender, EventArgs e) {
			// Reads the visibility OnLoad set, so the handler does nothing for users without the
			// edit panel.
			if (!AuthorizedToEditPlaceHolder.Visible)
				return;

			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.InsertDivision";
			command.Parameters.Clear();
			// Convert.ToInt32 throws on empty or non-numeric ID text.
			command.Parameters.Add("@DivisionID", SqlDbType.Int).Value = Convert.ToInt32(DivisionIDTextBox.Text);
			command.Parameters.Add("@Name", SqlDbType.NVarChar, 100).Value = DivisionNameTextBox.Text.Trim();
			command.Parameters.Add("@DefaultStaffDirectoryAuthorityID", SqlDbType.Int).Value = Convert.ToInt32(DefaultAuthorityDropDownList.SelectedItem.Value);
			SqlParameter spOutput = command.Parameters.Add("@IsDivisionIDBeingUsed", SqlDbType.Bit);
			spOutput.Direction = ParameterDirection.Output;

			if(DatabaseConnection.State == ConnectionState.Closed)
				DatabaseConnection.Open();
			command.ExecuteNonQuery();

			// True means the ID is already taken: the row is not added and the inputs keep their
			// text.
			if(Convert.ToBoolean(spOutput.Value))
				CannotAddDivision.Visible = true;
			else {
				// The new row gets the same values in its current and Original columns, so the
				// revert loop on the next postback leaves it unchanged.
				DataRow row = _dataTable.NewRow();
				row["DivisionID"] = Convert.ToInt32(DivisionIDTextBox.Text);
				row["Name"] = DivisionNameTextBox.Text.Trim();
				row["OriginalName"] = DivisionNameTextBox.Text.Trim();
				row["DefaultAuthority"] = Convert.ToInt32(DefaultAuthorityDropDownList.SelectedItem.Value);
				row["OriginalDefaultAuthority"] = Convert.ToInt32(DefaultAuthorityDropDownList.SelectedItem.Value);
				_dataTable.Rows.Add(row);

				DivisionIDTextBox.Text = string.Empty;
				DivisionNameTextBox.Text = string.Empty;
				// Resets the authority list to its empty-valued item, if the list has one.
				DefaultAuthorityDropDownList.SelectedIndex = DefaultAuthorityDropDownList.Items.IndexOf(DefaultAuthorityDropDownList.Items.FindByValue(string.Empty));

				DeleteCachedDivisionInformation();
			}
		}

		private void DeleteCachedDivisionInformation() {
			Cache.Remove("Division");
		}
	}
}
