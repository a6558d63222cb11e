/*
 * Edits or creates a user group: its name, a one-member-only flag, and its members with their
 * admin status. Control_Init caches the query-string group ID and whether the user is in the site
 * admin group. On first load, GetGroupInformation binds the members and fills the form only for a
 * site admin or an admin of this group. Saving rechecks that rule in CanUserEditGroup, then builds
 * an XML diff of memberships from the posted field names. It sends the diff with the name to one
 * stored procedure and reads back the group ID, which a new group is then redirected to.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.User
{
	public class EditGroup : LanraZoBaseUserControl
	{
		protected System.Web.UI.WebControls.TextBox GroupTextBox;
		protected System.Web.UI.WebControls.Button SaveButton;
		protected System.Web.UI.WebControls.Button CancelButton;
		protected System.Web.UI.WebControls.Repeater GroupMembersRepeater;
		protected System.Web.UI.WebControls.PlaceHolder LoginErrorPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder NoGroupMembersPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder GroupNameIsRequiredPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder UnableToEditGroupPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder AbleToEditGroupPlaceHolder;
		protected System.Web.UI.WebControls.CheckBox OnlyOnePersonCheckBox;
		protected System.Web.UI.WebControls.Repeater NonCompatibleGroupRepeater;

		/// <summary>
		/// Taken from the query string in Control_Init and replaced by the ID returned from
		/// dbo.SaveGroup in Save.
		/// </summary>
		private int _groupID;
		private int _adminGroupID;
		private bool _isUserInAdminGroup;

		protected override void OnInit(EventArgs e)
		{
			// These handlers are added before base.OnInit, which raises Init, so Control_Init
			// still runs in this same pass. Load and the button clicks come later.
			Init += new EventHandler(Control_Init);
			Load += new EventHandler(Control_Load);
			SaveButton.Click += new EventHandler(SaveButton_Click);
			CancelButton.Click += new EventHandler(CancelButton_Click);

			base.OnInit (e);

		}

		protected void Control_Init(object sender, EventArgs e)
		{
			// Control_Init runs before Load and the click handlers, so these three fields are
			// ready for every later step.
			_groupID = Utility.GetInt(Request.QueryString["GroupID"]);

			_adminGroupID = LanraZoSiteConfig.GetGroupID("Content", "LanraZoAdmin");
			_isUserInAdminGroup = LanraZoUser.IsInGroup(_adminGroupID);
		}

		protected void Control_Load(object sender, EventArgs e)
		{
			if (!LanraZoUser.IsLoggedIn)
			{
				// This user is not logged in yet.  Don't Allow them to Edit this group.
				LoginErrorPlaceHolder.Visible = true;
				AbleToEditGroupPlaceHolder.Visible = false;
			}
			else
			{
				// Data is bound only on the first request. On postback, SaveButton_Click rebinds
				// after saving.
				if (!IsPostBack)
				{
					GetGroupInformation();
				}

				// This runs on every load. Without a numeric GroupID the control is creating a
				// group, so non-admins only get the message here, and saving is blocked separately
				// by CanUserEditGroup.
				if (!Utility.IsInt(Request.QueryString["GroupID"]) && !_isUserInAdminGroup)
				{
					// This user is not logged in as an administrator and only administrators can create new groups.
					UnableToEditGroupPlaceHolder.Visible = true;
				}
			}
		}

		private void GetGroupInformation()
		{
			SqlDataReader dataReader = null;
			try
			{
				SqlCommand command = LanraZoPage.DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.GetGroupInformation";
				// @GroupID, @UserID
				command.Parameters.Add("@GroupID", SqlDbType.Int).Value = _groupID;
				command.Parameters.Add("@UserID", SqlDbType.Int).Value = LanraZoPage.LanraZoUser.UserID;
				SqlParameter groupNameParam = command.Parameters.Add("@GroupName", SqlDbType.NVarChar, 255);
				groupNameParam.Direction = ParameterDirection.Output;
				SqlParameter onlyOnePersonAllowedInGroupParam = command.Parameters.Add("@OnlyOnePersonAllowedInGroup", SqlDbType.Bit);
				onlyOnePersonAllowedInGroupParam.Direction = ParameterDirection.Output;
				SqlParameter isGroupAdminParam = command.Parameters.Add("@IsGroupAdmin", SqlDbType.Bit);
				isGroupAdminParam.Direction = ParameterDirection.Output;

				if (LanraZoPage.DatabaseConnection.State == ConnectionState.Closed)
				{
					LanraZoPage.DatabaseConnection.Open();
				}
				dataReader = command.ExecuteReader();
				GroupMembersRepeater.DataSource = dataReader;
				GroupMembersRepeater.DataBind();
				// The reader must be closed before the output parameters are read, because
				// SqlClient fills them in only once the reader is closed.
				dataReader.Close();

				// Editing is allowed when the user is an admin of this group or a site admin.
				// Otherwise the form fields are left unfilled and the editing area is hidden.
				if (((bool)isGroupAdminParam.Value == false) && _isUserInAdminGroup == false)
				{
					UnableToEditGroupPlaceHolder.Visible = true;
					AbleToEditGroupPlaceHolder.Visible = false;
				}
				else
				{
					UnableToEditGroupPlaceHolder.Visible = false;
					AbleToEditGroupPlaceHolder.Visible = true;
					// Out parameters.
					GroupTextBox.Text = Convert.ToString(groupNameParam.Value);
					OnlyOnePersonCheckBox.Checked = Convert.ToBoolean(onlyOnePersonAllowedInGroupParam.Value);
				}
			}
			finally
			{
				if (dataReader != null)
				{
					dataReader.Close();
				}
			}

			// Set even when editing is denied, because the members were bound before the
			// permission check.
			NoGroupMembersPlaceHolder.Visible = (GroupMembersRepeater.Items.Count == 0);
			GroupMembersRepeater.Visible = !(GroupMembersRepeater.Items.Count == 0);
		}

		// Only a logged in administrator, or an admin of this group, may save it
		private bool CanUserEditGroup()
		{
			// A site admin returns true without a query. A user who is not logged in gets the
			// cached site-admin flag.
			if (!LanraZoUser.IsLoggedIn || _isUserInAdminGroup)
				return _isUserInAdminGroup;

			SqlCommand command = LanraZoPage.DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.GetGroupInformation";
			command.Parameters.Add("@GroupID", SqlDbType.Int).Value = _groupID;
			command.Parameters.Add("@UserID", SqlDbType.Int).Value = LanraZoPage.LanraZoUser.UserID;
			command.Parameters.Add("@GroupName", SqlDbType.NVarChar, 255).Direction = ParameterDirection.Output;
			command.Parameters.Add("@OnlyOnePersonAllowedInGroup", SqlDbType.Bit).Direction = ParameterDirection.Output;
			SqlParameter isGroupAdminParam = command.Parameters.Add("@IsGroupAdmin", SqlDbType.Bit);
			isGroupAdminParam.Direction = ParameterDirection.Output;

			if (LanraZoPage.DatabaseConnection.State == ConnectionState.Closed)
				LanraZoPage.DatabaseConnection.Open();
			// ExecuteNonQuery discards the member rows, and the output parameters are available
			// once it returns.
			command.ExecuteNonQuery();
			return (bool)isGroupAdminParam.Value;
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			// Cancel returns to the page of the current item.
			Response.Redirect("page.aspx?item=" + LanraZoItem.ItemID);
		}

		private void SaveButton_Click(object sender, EventArgs e)
		{
			// When the user may not edit, the click does nothing and shows no message.
			if (!CanUserEditGroup())
				return;

			// A name made only of whitespace counts as missing.
			if (GroupTextBox.Text.Trim() == string.Empty)
			{
				GroupNameIsRequiredPlaceHolder.Visible = true;
			}
			else
			{
				Save();
				// A new group is edited further under its new ID
				if (!Utility.IsInt(Request.QueryString["GroupID"]))
					Response.Redirect(Request.RawUrl + "&GroupID=" + _groupID);
				// Response.Redirect(string) ends the request, so this rebind runs only when an
				// existing group was saved.
				GetGroupInformation();
			}
		}

		private void Save()
		{
			SqlDataReader dataReader = null;
			try
			{
				SqlCommand command = LanraZoPage.DatabaseConnection.CreateCommand();
				StringBuilder insertGroupXML		= new StringBuilder("<insert>");
				StringBuilder updateGroupXML		= new StringBuilder("<update>");
				StringBuilder deleteGroupXML		= new StringBuilder("<delete>");
				// Stays false when no membership changed, and @GroupXML is then sent as NULL.
				bool			transactionNeeded	= false;
				// Each posted key "groupAdminOriginal{id}" marks an existing member. It is deleted
				// if "deleteMembership{id}" was posted, or updated if its "groupAdmin{id}"
				// checkbox state differs from the original. Each "newUser{id}" key adds a member
				// unless it is also marked for deletion.
				foreach(string originalKey in Request.Form.AllKeys)
				{
					if (originalKey.StartsWith("groupAdminOriginal"))
					{
						string userID = originalKey.Replace("groupAdminOriginal", String.Empty);
						if (Request.Form["deleteMembership" + userID] != null)
						{
							deleteGroupXML.Append("<user id=\"" + userID + "\"/>");
							transactionNeeded = true;
						}
						else if ((Request.Form["groupAdmin" + userID] == null && Convert.ToBoolean(Request.Form[originalKey])) ||
							     (Request.Form["groupAdmin" + userID] != null && !Convert.ToBoolean(Request.Form[originalKey])))
						{
							updateGroupXML.Append("<user id=\"" + userID + "\" admin=\"" + (Request.Form["groupAdmin" + userID] == null ? "0" : "1") + "\"/>");
							transactionNeeded = true;
						}
					}
					else if (originalKey.StartsWith("newUser"))
					{
						string UserID = originalKey.Replace("newUser", String.Empty);
						if (Request.Form["deleteMembership" + UserID] == null)
						{
							insertGroupXML.Append("<user id=\"" + UserID + "\" admin=\"" + (Request.Form["groupAdmin" + UserID] == null ? "0" : "1") + "\"/>");
							transactionNeeded = true;
						}
					}
				}
				insertGroupXML.Append("</insert>");
				updateGroupXML.Append("</update>");
				deleteGroupXML.Append("</delete>");

				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.SaveGroup";
				// @GroupID, @Name, @OnlyOnePersonAllowedInGroup, @GroupXML, @NoncompatibleGroups, @AdminOverGroups
				SqlParameter groupIDParam = command.Parameters.Add("@GroupID", SqlDbType.Int);
				// InputOutput sends the current ID and receives the saved one, which is how a new
				// group learns its ID.
				groupIDParam.Direction = ParameterDirection.InputOutput;
				groupIDParam.Value = _groupID;
				// The parameter size is set to the trimmed name's length.
				command.Parameters.Add("@Name", SqlDbType.NVarChar, GroupTextBox.Text.Trim().Length).Value = GroupTextBox.Text.Trim();
				command.Parameters.Add("@OnlyOnePersonAllowedInGroup", SqlDbType.Bit).Value = OnlyOnePersonCheckBox.Checked;
				command.Parameters.Add("@GroupXML", SqlDbType.Xml).Value = (transactionNeeded ? "<root>" + insertGroupXML.ToString() + updateGroupXML.ToString() + deleteGroupXML.ToString() + "</root>" : (object)DBNull.Value);
				// Both group lists are always sent as NULL from this form.
				command.Parameters.Add("@NoncompatibleGroups", SqlDbType.NVarChar, 8000).Value = DBNull.Value;
				command.Parameters.Add("@AdminOverGroups", SqlDbType.NVarChar, 8000).Value = DBNull.Value;

				if (LanraZoPage.DatabaseConnection.State == ConnectionState.Closed)
				{
					LanraZoPage.DatabaseConnection.Open();
				}
				// The procedure's result rows, if any, are bound to NonCompatibleGroupRepeater,
				// which is hidden when there are none.
				dataReader = command.ExecuteReader(CommandBehavior.SequentialAccess);
				NonCompatibleGroupRepeater.DataSource = dataReader;
				NonCompatibleGroupRepeater.DataBind();
				NonCompatibleGroupRepeater.Visible = !(NonCompatibleGroupRepeater.Items.Count == 0);
				dataReader.Close();
				// This must follow the reader Close, because the output value arrives only then.
				// SaveButton_Click uses it in the redirect for a new group.
				_groupID = Convert.ToInt32(groupIDParam.Value);
			}
			finally
			{
				if (dataReader != null)
				{
					dataReader.Close();
				}
			}
		}
	}
}
