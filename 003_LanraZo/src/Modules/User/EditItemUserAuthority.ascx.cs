/*
 * Manages per-user authority levels on the current item. On load it removes drop-down levels above
 * the current user's own level, and binds the groups of the ModuleID module and the other modules
 * from site config. On save, it parses the posted hidden fields and selects into a table, and
 * sends only rows whose chosen level changed, as XML, to one stored procedure. In PreRender, for
 * users above level 2, it loads the item's direct and inherited authorities.
 * GetEditableAuthorityHTML renders each direct row either as text or as the fields the save step
 * reads back.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using LanraZo.Code.Controls;

namespace LanraZo.Modules.User
{
	public class EditItemUserAuthority : LanraZoBaseUserControl 
	{
		protected System.Web.UI.WebControls.TextBox UserNameTextBox;
		protected System.Web.UI.WebControls.TextBox NameTextBox;
		protected System.Web.UI.WebControls.PlaceHolder AddNewAuthorityPlaceHolder;
		protected System.Web.UI.WebControls.DropDownList AuthorityDropDownList;
		protected System.Web.UI.WebControls.Button AddAuthorityButton;
		protected System.Web.UI.WebControls.PlaceHolder AuthorityPlaceHolder;
		protected System.Web.UI.WebControls.Repeater AuthoritiesAssignedToThisPageRepeater;
		protected System.Web.UI.WebControls.PlaceHolder AuthoritiesAssignedToThisPagePlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder NooneAssignedToPagePlaceHolder;
		protected System.Web.UI.WebControls.Repeater InheritedAuthoritiesRepeater;
		protected System.Web.UI.WebControls.PlaceHolder InheritedAuthoritiesPlaceHolder;
		protected System.Web.UI.WebControls.Button SaveButton;
		protected System.Web.UI.WebControls.CustomValidator AuthorityAlreadyExistCustomValidator;
		protected System.Web.UI.WebControls.Repeater GroupsForModuleRepeater;
		protected System.Web.UI.WebControls.Repeater OtherModulesRepeater;
		protected System.Web.UI.WebControls.PlaceHolder NoGroupsExistForModulePlaceHolder;
		
		/// <summary>
		/// Set in GetModuleInformation during OnLoad. Before that, ModuleName looks up the default
		/// 0.
		/// </summary>
		private int _moduleID;
		
		#region Properties

		public string ModuleName
		{
			get { return LanraZoSiteConfig.GetLanraZoModuleConfig(_moduleID).ModuleName; }
		}

		#endregion
		#region Page Events

		protected override void OnInit(EventArgs e)
		{
			base.OnInit (e);
			// The click is raised after OnLoad, so the drop-down has already been trimmed and the
			// module lists bound.
			SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
		}

		protected override void OnLoad(EventArgs e)
		{
			// Remove authorities that the logged in user can not grant.
			base.OnLoad (e);

			RemoveInvalidAuthorities();

			GetModuleInformation();
		}

		private void RemoveInvalidAuthorities ()
		{
			// Options with a non-numeric value are kept. A numeric level above the user's is
			// removed, e.g. at level 3 the options "4" and "5" go and "0" to "3" stay.
			int currentUserAuthority = this.LanraZoPage.UserAuthority;
			IList itemsTooRemove = new ArrayList();
			foreach (ListItem item in AuthorityDropDownList.Items)
			{
				if (Utility.IsInt(item.Value) && currentUserAuthority < Convert.ToInt32(item.Value))
				{
					// We have found an authority that the user does not have the authority to assign.  Remove it from the list.
					itemsTooRemove.Add(item);
				}
			}
			
			// We need to do this outside the first loop incase the list is changed while in the foreach loop.
			foreach (ListItem item in itemsTooRemove)
			{
				AuthorityDropDownList.Items.Remove(item);
			}

		}

		private void GetModuleInformation()
		{

			// A missing or non-numeric ModuleID falls back to 0.
			_moduleID = (Utility.IsInt(Request.QueryString["ModuleID"]) ? Convert.ToInt32(Request.QueryString["ModuleID"]) : 0);
			
			GroupsForModuleRepeater.DataSource = LanraZoSiteConfig.GetLanraZoModuleConfig(_moduleID).Groups;
			GroupsForModuleRepeater.DataBind();

			NoGroupsExistForModulePlaceHolder.Visible = (GroupsForModuleRepeater.Items.Count == 0);

			IList otherModules = new ArrayList();

			// Every configured module except the current one is listed, as a Module ID and name
			// pair.
			foreach(LanraZoModuleConfig module in LanraZoSiteConfig.ModuleList)
			{
				if (module.ModuleID != _moduleID)
				{
					otherModules.Add(new Module(module.ModuleID, module.ModuleName));
				}
			}
			
			OtherModulesRepeater.DataSource = otherModules;
			OtherModulesRepeater.DataBind();
		}
		
		#endregion
		#region Event Handlers
		
		private void SaveButton_Click(object sender, EventArgs e)
		{
			UpdateContentAuthorities();
		}

		#endregion
		#region Data Collection Methods

		private void UpdateContentAuthorities()
		{
			// The prefixes userID, authority and newAuthority given to these columns are the same
			// ones GetEditableAuthorityHTML puts before each user ID in its field names.
			RequestFormDataTable authorityTable = new RequestFormDataTable();
			RequestFormDataColumn userIDColumn = new RequestFormDataColumn(
				"UserID", 
				"UserID", 
				"userID", 
				"userid", 
				typeof(System.Int32), 
				false,
				null);
			RequestFormDataColumn authorityColumn = new RequestFormDataColumn(
				"Authority", 
				"Authority", 
				"authority", 
				"authority", 
				typeof(System.Int32), 
				false,
				null);
			RequestFormDataColumn newAuthorityColumn = new RequestFormDataColumn(
				"NewAuthority", 
				"NewAuthority",
				"newAuthority",
				"newauthority",
				typeof(System.Int32),
				false,
				null);
			authorityTable.Columns.Add(userIDColumn);
			authorityTable.Columns.Add(authorityColumn);
			authorityTable.Columns.Add(newAuthorityColumn);
			authorityTable.Initialize(Request.Form);

			SqlCommand command = LanraZoPage.DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = "dbo.SaveUserItemAuthorities";
			DataView UserAuthorityView = new DataView(authorityTable);
			// Only users whose selected level differs from the original are sent. For example,
			// authority3=2 with newAuthority3=2 is skipped, while newAuthority3=0 is included.
			UserAuthorityView.RowFilter = "Authority <> NewAuthority";
			// @ItemID, @UserAuthorityXML, @ApprovingUserID
			command.Parameters.Add("@ItemID", SqlDbType.Int).Value = LanraZoPage.LanraZoItem.ItemID;
			command.Parameters.Add("@ApprovingUserID", SqlDbType.Int).Value = LanraZoPage.LanraZoUser.UserID;
			command.Parameters.Add("@UserAuthorityXML", SqlDbType.Xml).Value = authorityTable.GetXML(UserAuthorityView, "root", "user");
			
			if (LanraZoPage.DatabaseConnection.State == ConnectionState.Closed)
			{
				LanraZoPage.DatabaseConnection.Open();
			}
			
			command.ExecuteNonQuery();
		}

		/// <summary>
		/// The array index is the authority level, so GetEditableAuthorityHTML throws
		/// IndexOutOfRangeException for a level outside 0 to 5.
		/// </summary>
		protected string[] Authorities = new string[] {"Remove", "View", "Edit", "Approve", "Owner", "Administrator"};

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);

			// PreRender runs after the save click, so the lists show the saved state. Only users
			// above level 2 ("Edit") see them.
			if (this.LanraZoPage.UserAuthority > 2)
			{
				FillAuthorities();

				AuthoritiesAssignedToThisPagePlaceHolder.Visible = !(AuthoritiesAssignedToThisPageRepeater.Items.Count == 0);
				NooneAssignedToPagePlaceHolder.Visible = AuthoritiesAssignedToThisPageRepeater.Items.Count == 0;
				InheritedAuthoritiesPlaceHolder.Visible = !(InheritedAuthoritiesRepeater.Items.Count == 0);
			}
		}

		private void FillAuthorities()
		{
			SqlDataReader dataReader = null;

			try
			{
				SqlCommand command = LanraZoPage.DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.GetUserItemAuthorities";
				command.Parameters.Clear();
				// @ItemID, @Lineage
				command.Parameters.Add("@ItemID", SqlDbType.Int).Value = this.LanraZoItem.ItemID;
				// The parameter size is set to the current lineage's length.
				command.Parameters.Add("@Lineage", SqlDbType.NVarChar, LanraZoItem.Lineage.Length).Value = this.LanraZoItem.Lineage;

				if (LanraZoPage.DatabaseConnection.State == ConnectionState.Closed)
				{
					LanraZoPage.DatabaseConnection.Open();
				}

				dataReader = command.ExecuteReader();
				AuthoritiesAssignedToThisPageRepeater.DataSource = dataReader;
				AuthoritiesAssignedToThisPageRepeater.DataBind();
				
				// The first result set is the item's own assignments and the second the inherited
				// ones. The first repeater must finish binding before NextResult moves on.
				dataReader.NextResult();
				InheritedAuthoritiesRepeater.DataSource = dataReader;
				InheritedAuthoritiesRepeater.DataBind();
			}
			finally
			{
				if (dataReader != null)
				{
					dataReader.Close();
				}
			}
		} // private void FillAuthorities()

		/// <summary>
		/// A row whose level is above the user's own is returned as its name only. Otherwise it
		/// renders a hidden user ID, a hidden original level, and a select that posts
		/// newAuthority{UserID}. For example, user level 3 with row level 2 gives Remove, View,
		/// Edit and Approve, with Edit selected.
		/// </summary>
		protected string GetEditableAuthorityHTML(object data)
		{
			IDataRecord row = (IDataRecord)data;
			int code = Convert.ToInt32(row["AuthorityTypeID"]);

			// A row at the user's own level stays editable.
			if (code > this.LanraZoPage.UserAuthority)
			{
				return Authorities[code];
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				HtmlTextWriter writer = new HtmlTextWriter(new System.IO.StringWriter(sb));
				writer.WriteBeginTag("input");
				writer.WriteAttribute("type", "hidden");
				writer.WriteAttribute("id", "userID" + row["UserID"]);
				writer.WriteAttribute("name", "userID" + row["UserID"]);
				writer.WriteAttribute("value", row["UserID"].ToString());
				writer.Write(" />"); writer.WriteLine();
				writer.WriteBeginTag("input");
				writer.WriteAttribute("type", "hidden");
				writer.WriteAttribute("name", "authority" + row["UserID"]);
				writer.WriteAttribute("value", row["AuthorityTypeID"].ToString());
				writer.Write(" />"); writer.WriteLine();
				writer.WriteBeginTag("select");
				writer.WriteAttribute("name", "newAuthority" + row["UserID"]);
				// The third argument true HTML-encodes the title built from the user's names.
				writer.WriteAttribute("title", row["FirstName"] + " " + row["LastName"] + " (" + row["UserName"] + ") Authority", true);
				writer.Write(">" + writer.NewLine);
				writer.Indent++;
				int userAuthorityLevel = this.LanraZoPage.UserAuthority;
				// Options stop at the smaller of the array length and the user's level, so nobody
				// can pick a level above their own.
				for (int index = 0; index < Authorities.Length && index <= userAuthorityLevel; ++index)
				{
					writer.WriteBeginTag("option");
					writer.WriteAttribute("value", index.ToString());
					if (code == index)
					{
						writer.WriteAttribute("selected", "selected");
					}
					writer.Write(">");
					writer.Write(Authorities[index]);
					writer.WriteEndTag("option");
					writer.WriteLine();
				}
				writer.Indent--;
				writer.WriteEndTag("select");
				writer.Flush();
				return sb.ToString();
			}
		}
		#endregion

		#region Local classes and structs

		/// <summary>
		/// ID and name pair bound to OtherModulesRepeater.
		/// </summary>
		private class Module
		{
			public Module(int moduleID, string moduleName)
			{
				_moduleID = moduleID;
				_moduleName = moduleName;
			}

			private int _moduleID;
			public int ModuleID
			{
				get {return _moduleID;}
			}
			private string _moduleName;
			public string ModuleName 
			{
				get { return _moduleName; }
			}
		}
		#endregion
	}
}
