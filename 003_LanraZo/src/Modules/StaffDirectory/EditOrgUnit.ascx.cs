using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.StaffDirectory
{
  /// <summary>
  ///   Serves as a back-end for the employee organization unit window.  From this page
  ///   an organization's information can be edited.
  /// </summary>
  public class EditOrgUnit : LanraZoBaseUserControl
  {
    #region Public Properties
    /// <summary>Returns the ID of the organization unit being edited</summary>
    /// <value>Organization unit ID</value>
    protected int orgUnitID = 0;
    #endregion

    #region Protected Properties
    protected Modules.Error.PageErrors PageErrors;
    #endregion

    #region Private Properties
    /// <summary>Name of the organization unit being edited</summary>
    protected TextBox OrgUnitNameTextBox;

    /// <summary>Validates that the name of the organization being added isn't already being used</summary>
    protected CustomValidator OrgUnitNameInUseCustomValidator;

    /// <summary>Stores the ID of the parent of the organization unit being edited</summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden ParentIDHiddenValue;

    /// <summary>Name of the parent of the organization unit being edited</summary>
    protected TextBox ParentOrgUnitNameTextBox;

    /// <summary>
    ///   Look up the staff directory division that each of the departments in the staff
    ///   directory belong in
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputButton FindOrgUnitButton;

    /// <summary>Stores the Active Directory login of the supervisor to the organization unit begin edited</summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden SupervisorIDHiddenValue;

    /// <summary>Name of the supervisor of the organization unit being edited</summary>
    protected TextBox SupervisorNameTextBox;

    /// <summary>Launch the staff directory supervisor search window</summary>
    protected System.Web.UI.HtmlControls.HtmlInputButton FindSupervisorButton;

    /// <summary>Remove the supervisor display from the screen</summary>
    protected Button DeleteSupervisorButton;

    /// <summary>Determines which division an employee record should be placed in within the staff directory</summary>
    protected LanraZo.Code.Controls.CachedDropDownList DivisionIDDropDownList;

    /// <summary>Submit information to the database</summary>
    protected Button SubmitButton;

    /// <summary>Delete the organization unit from the database</summary>
    protected Button DeleteButton;

    /// <summary>Escape the organization unit updata record, and redirect to staffdirectory/maintenance.aspx</summary>
    protected Button CancelButton;

    /// <summary>Verifies if the organization unit being edited can be deleted</summary>
    protected CustomValidator CannotDeleteOrgUnitCustomValidator;

    /// <summary>Is displayed if the user has the proper Active Directory group membership to access this page</summary>
    protected PlaceHolder CanEditOrgUnitsPlaceHolder;

    /// <summary><![CDATA[Is displayed if the user is in the staff directory admin group and is editing a user that is not in thier group (Eg. a user in Web Services is attempting to edit a user in Information Techology)]]></summary>
    protected PlaceHolder NotInSameDivisionPlaceHolder;

    /// <summary>Is displayed if the user does not have the proper Active Directory group membership to edit in this page.</summary>
    protected PlaceHolder NotEnoughAuthorityToEditPlaceHolder;
    #endregion

    #region Initialize and Load
    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);

      if (StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) < 4)
      {
        NotEnoughAuthorityToEditPlaceHolder.Visible = true;
        CanEditOrgUnitsPlaceHolder.Visible = false;
      }

      StaffDirectoryUtilities.InitializeDivisionDropDownList(DivisionIDDropDownList);
      if (StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) == 4)
      {
        DivisionIDDropDownList.Items.FindByValue(StaffDirectoryUtilities.GetStaffDirectoryDivisionID(LanraZoUser).ToString()).Selected = true;
        DivisionIDDropDownList.ReadOnly = true;
      }

      // Wire-up the events for the control
      SubmitButton.Click += new EventHandler(SubmitButton_Click);
      CancelButton.Click += new EventHandler(CancelButton_Click);
      DeleteButton.Click += new EventHandler(DeleteButton_Click);
      DeleteSupervisorButton.Click += new EventHandler(DeleteSupervisorButton_Click);
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      orgUnitID = Utility.GetInt(Request.QueryString["orgunitid"]);

      if (orgUnitID == 0) // User is creating a new organization unit
      {
        LanraZoPage.PageTitle = LanraZoPage.PageTitle.Replace("Edit", "Add");
        DeleteButton.Visible = false;
      }
      else // User is editing an organization unit
      {
        if (!IsPostBack)
          GetOrgUnitInformation();

        if (DivisionIDDropDownList.SelectedItem.Value != string.Empty
            && StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) == 4
            && StaffDirectoryUtilities.GetStaffDirectoryDivisionID(LanraZoUser) != System.Convert.ToInt32(DivisionIDDropDownList.SelectedItem.Value))
        {
          NotInSameDivisionPlaceHolder.Visible = true;
          CanEditOrgUnitsPlaceHolder.Visible = false;
        }

        DivisionIDDropDownList.ReadOnly = true;
        FindOrgUnitButton.Visible = false;
      }
    }
    #endregion

    #region DatabaseInputAndOutput
    void GetOrgUnitInformation()
    {
      SqlCommand cmd = DatabaseConnection.CreateCommand();
      cmd.CommandType = System.Data.CommandType.StoredProcedure;
      cmd.CommandText = "dbo.GetOrgUnitInformation";
      cmd.Parameters.Clear();
      cmd.Parameters.Add("@OrgUnitID", System.Data.SqlDbType.Int).Value = System.Convert.ToInt32(Request.QueryString["OrgUnitID"]);

      SqlParameter orgUnitName = cmd.Parameters.Add("@OrgUnitName", System.Data.SqlDbType.NVarChar, 100);
      orgUnitName.Direction = System.Data.ParameterDirection.Output;

      SqlParameter divisionID = cmd.Parameters.Add("@DivisionID", System.Data.SqlDbType.Int);
      divisionID.Direction = System.Data.ParameterDirection.Output;

      SqlParameter parentID = cmd.Parameters.Add("@ParentID", System.Data.SqlDbType.Int);
      parentID.Direction = System.Data.ParameterDirection.Output;

      SqlParameter parentName = cmd.Parameters.Add("@ParentName", System.Data.SqlDbType.NVarChar, 100);
      parentName.Direction = System.Data.ParameterDirection.Output;

      SqlParameter supervisorID = cmd.Parameters.Add("@SupervisorID", System.Data.SqlDbType.Int);
      supervisorID.Direction = System.Data.ParameterDirection.Output;

      SqlParameter supervisorFirstName = cmd.Parameters.Add("@SupervisorFirstName", System.Data.SqlDbType.NVarChar, 50);
      supervisorFirstName.Direction = System.Data.ParameterDirection.Output;

      SqlParameter supervisorLastName = cmd.Parameters.Add("@SupervisorLastName", System.Data.SqlDbType.NVarChar, 50);
      supervisorLastName.Direction = System.Data.ParameterDirection.Output;

      if (DatabaseConnection.State == System.Data.ConnectionState.Closed) DatabaseConnection.Open();
      cmd.ExecuteNonQuery();

      if (System.Convert.IsDBNull(orgUnitName.Value) == false)
      {
        OrgUnitNameTextBox.Text = (string)orgUnitName.Value;
        DivisionIDDropDownList.ClearSelection();
        DivisionIDDropDownList.Items.FindByValue(divisionID.Value.ToString()).Selected = true;

        if (System.Convert.IsDBNull(parentID.Value) == false)
        {
          ParentIDHiddenValue.Value = parentID.Value.ToString();
          ParentOrgUnitNameTextBox.Text = (string)parentName.Value;
        }

        if (System.Convert.IsDBNull(supervisorID.Value) == false)
        {
          SupervisorIDHiddenValue.Value = supervisorID.Value.ToString();
          SupervisorNameTextBox.Text = supervisorFirstName.Value + " " + supervisorLastName.Value;
        }
      }
    }

    void SubmitButton_Click(object sender, EventArgs e)
    {
      // Nothing is saved for a user without the authority, or from another division
      if (CanEditOrgUnitsPlaceHolder.Visible == false)
        return;

      Page.Validate();

      if (Page.IsValid == false)
        PageErrors.FillErrors();
      else
      {
        SqlCommand cmd = DatabaseConnection.CreateCommand();
        cmd.CommandType = System.Data.CommandType.StoredProcedure;
        cmd.CommandText = "dbo.SaveOrgUnit";
        cmd.Parameters.Clear();
        cmd.Parameters.Add("@OrgUnitID", System.Data.SqlDbType.Int).Value = orgUnitID;
        cmd.Parameters.Add("@Name", System.Data.SqlDbType.NVarChar, 100).Value = OrgUnitNameTextBox.Text.Trim();
        if (Utility.IsInt(ParentIDHiddenValue.Value) == true)
          cmd.Parameters.Add("@ParentID", System.Data.SqlDbType.Int).Value = System.Convert.ToInt32(ParentIDHiddenValue.Value);
        else
          cmd.Parameters.Add("@ParentID", System.Data.SqlDbType.Int).Value = System.Convert.DBNull;

        if (Utility.IsInt(SupervisorIDHiddenValue.Value) == true)
          cmd.Parameters.Add("@SupervisorID", System.Data.SqlDbType.NVarChar, 50).Value = System.Convert.ToInt32(SupervisorIDHiddenValue.Value);
        else
          cmd.Parameters.Add("@SupervisorID", System.Data.SqlDbType.NVarChar, 50).Value = System.Convert.DBNull;

        cmd.Parameters.Add("@DivisionID", System.Data.SqlDbType.Int).Value = System.Convert.ToInt32(DivisionIDDropDownList.SelectedItem.Value);
        SqlParameter orgUnitNameUnique = cmd.Parameters.Add("@IsOrgUnitNameUnique", System.Data.SqlDbType.Bit);
        orgUnitNameUnique.Direction = System.Data.ParameterDirection.Output;

        if (DatabaseConnection.State == System.Data.ConnectionState.Closed) DatabaseConnection.Open();
        cmd.ExecuteNonQuery();

        if ((bool)orgUnitNameUnique.Value == false)
        {
          OrgUnitNameInUseCustomValidator.IsValid = false;
          PageErrors.FillErrors();
        }
        else
          RedirectToStaffDirectoryMaintenance();
      }
    }

    void CancelButton_Click(object sender, EventArgs e)
    {
      RedirectToStaffDirectoryMaintenance();
    }

    void DeleteButton_Click(object sender, EventArgs e)
    {
      if (CanEditOrgUnitsPlaceHolder.Visible == false)
        return;

      SqlCommand cmd = DatabaseConnection.CreateCommand();
      cmd.CommandType = System.Data.CommandType.StoredProcedure;
      cmd.CommandText = "dbo.DeleteOrgUnit";
      cmd.Parameters.Clear();
      cmd.Parameters.Add("@OrgUnitID", System.Data.SqlDbType.Int).Value = orgUnitID;

      SqlParameter canDeleteOrgUnit = cmd.Parameters.Add("@CanDeleteOrgUnit", System.Data.SqlDbType.Bit);
      canDeleteOrgUnit.Direction = System.Data.ParameterDirection.Output;

      if (DatabaseConnection.State == System.Data.ConnectionState.Closed) DatabaseConnection.Open();
      cmd.ExecuteNonQuery();

      if ((bool)canDeleteOrgUnit.Value == false)
      {
        CannotDeleteOrgUnitCustomValidator.IsValid = false;
        PageErrors.FillErrors();
      }
      else
        RedirectToStaffDirectoryMaintenance();
    }

    void RedirectToStaffDirectoryMaintenance()
    {
      Response.Redirect(LanraZoPage.GetUrl("StaffDirectory", "Maintenance", false));
    }

    void DeleteSupervisorButton_Click(object sender, EventArgs e)
    {
      SqlCommand cmd = DatabaseConnection.CreateCommand();
      cmd.CommandType = System.Data.CommandType.StoredProcedure;
      cmd.CommandText = "dbo.DeleteOrgUnitSupervisor";
      cmd.Parameters.Clear();
      cmd.Parameters.Add("@OrgUnitID", System.Data.SqlDbType.Int).Value = System.Convert.ToInt32(Request.QueryString["OrgUnitID"]);

      if (DatabaseConnection.State == System.Data.ConnectionState.Closed) DatabaseConnection.Open();
      cmd.ExecuteNonQuery();

      SupervisorIDHiddenValue.Value = string.Empty;
      SupervisorNameTextBox.Text = string.Empty;
    }
    #endregion
  }
}
