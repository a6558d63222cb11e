using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.StaffDirectory
{
    /// <summary>
    /// Displays a staff members information to the user.
    /// </summary>
    public class ViewStaff : LanraZoBaseUserControl
    {
        #region Private/Protected Fields

        protected PlaceHolder UserNamePlaceHolder;

        protected PlaceHolder CommentsPlaceHolder;

        protected PlaceHolder LanraZoAdminPlaceHolder;

        protected Repeater JobRepeater;

        protected Repeater OrgUnitRepeter;

        protected Repeater LocationRepeater;

        protected Repeater PhoneNumberRepeater;

        protected Repeater AuthoritiesRepeater;

        protected Repeater GroupRepeater;

        private int _userID;
        private string _firstName;
        private string _lastName;
        private string _userName;
        private string _comments;
        private string _division;
        private bool _isUserInAdminGroup;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the user ID of the staff member for which to display information.
        /// </summary>
        public int UserID
        {
            get { return _userID; }
            set { _userID = value; }
        }

        /// <summary>
        /// Gets the first name of the staff member.
        /// </summary>
        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        /// <summary>
        /// Gets the last name of the staff member.
        /// </summary>
        public string LastName
        {
            get { return _lastName;}
            set { _lastName = value; }
        }

        /// <summary>
        /// Gets the user name of the staff member.
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        /// <summary>
        /// Gets the comments of the staff member.
        /// </summary>
        public string Comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        /// <summary>
        /// Gets the division of the staff member.
        /// </summary>
        public string Division
        {
            get { return _division; }
            set { _division = value; }
        }

        #endregion

        #region Public/Protected Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            // Check to see if the user is an administrator for the content management system.
            _isUserInAdminGroup = this.LanraZoUser.IsInGroup(this.LanraZoSiteConfig.GetGroupID("Content", "LanraZoAdmin"));

            // Load the staff member if the user ID is in the 
            // address bar.
            if (Utility.IsInt(Request.QueryString["UserID"]))
            {
                // Instantiate the SqlDataReader so that it can be 
                // closed later.
                SqlDataReader dr = null;

                try
                {
                    // Create the SqlCommand and run it.
                    SqlCommand cmd = DatabaseConnection.CreateCommand();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "dbo.GetStaffDirectoryUserInformation";
                    cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["UserID"]);
                    cmd.Parameters.Add("@IsLanraZoAdmin", SqlDbType.Bit).Value = _isUserInAdminGroup;
                    cmd.Parameters.Add("@ShowAllPhoneNumbers", SqlDbType.Bit).Value = false;
                    cmd.Parameters.Add("@DivisionID", SqlDbType.Int).Value = this.LanraZoUser.IsLoggedIn ? (object)StaffDirectoryUtilities.GetStaffDirectoryDivisionID(this.LanraZoUser): DBNull.Value;
                    if(DatabaseConnection.State == ConnectionState.Closed)
                        DatabaseConnection.Open();
                    dr = cmd.ExecuteReader();

                    if (dr.Read())
                    {
                        // Get the user details.
                        UserID = (int)dr["UserID"];
                        UserName = (string)dr["UserName"];
                        FirstName = (string)dr["FirstName"];
                        LastName = (string)dr["LastName"];
                        Division = (string)dr["DivisionName"];
                        Comments = (string)dr["Comments"];
                        CommentsPlaceHolder.Visible = Comments!=string.Empty;
                    }

                    // Displays the user's job information.
                    dr.NextResult();
                    JobRepeater.DataSource = dr;
                    JobRepeater.DataBind();
                    JobRepeater.Visible = (JobRepeater.Items.Count!=0);

                    // Displays the user's OrgUnit information.
                    dr.NextResult();
                    OrgUnitRepeter.DataSource = dr;
                    OrgUnitRepeter.DataBind();
                    OrgUnitRepeter.Visible = (OrgUnitRepeter.Items.Count!=0);

                    // Displays the user's Location information.
                    dr.NextResult();
                    LocationRepeater.DataSource = dr;
                    LocationRepeater.DataBind();
                    LocationRepeater.Visible = (LocationRepeater.Items.Count!=0);

                    // Displays the user's Phone Number information.
                    dr.NextResult();
                    PhoneNumberRepeater.DataSource = dr;
                    PhoneNumberRepeater.DataBind();
                    PhoneNumberRepeater.Visible= (PhoneNumberRepeater.Items.Count!=0);

                    // Needed for LanraZo admin info only.
                    if(_isUserInAdminGroup)
                    {
                        dr.NextResult();
                        AuthoritiesRepeater.DataSource = dr;
                        AuthoritiesRepeater.DataBind();
                        AuthoritiesRepeater.Visible= (AuthoritiesRepeater.Items.Count!=0);

                        dr.NextResult();
                        GroupRepeater.DataSource = dr;
                        GroupRepeater.DataBind();
                        GroupRepeater.Visible= (GroupRepeater.Items.Count!=0);

                        LanraZoAdminPlaceHolder.Visible = true;
                    }
                    else
                        LanraZoAdminPlaceHolder.Visible = false;
                }
                finally
                {
                    // Close the open SqlDataReader.
                    if(dr!=null)
                        dr.Close();
                }

                // Set the title to the first and last name of the staff member.
                this.LanraZoPage.PageTitle = this.LanraZoPage.PageTitle + "Staff Profile for " + FirstName + " " + LastName;
            }
        }

        protected string ConvertPhoneNumber(object data)
        {
            string phone = (string)((IDataRecord)data)["Phone"];
            string extension = (string)((IDataRecord)data)["Extension"];

            return "(" + phone.Substring(0,3) + ") " + phone.Substring(3,3) + "-" + phone.Substring(6) + (extension==string.Empty ? string.Empty : " ext " + extension);
        }

        #endregion
    }
}
