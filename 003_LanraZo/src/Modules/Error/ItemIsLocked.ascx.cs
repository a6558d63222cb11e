/*
 * Shows who holds the lock on the current item and when it expires. On load it calls
 * dbo.GetItemLock with the item id and reads the user id, first name, last name and expiration
 * date from output parameters. It converts these with Utility helpers and exposes them through
 * read-only properties. The user and expiration placeholders are shown only when that data is
 * present.
 */
namespace LanraZo.Modules.Error {
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class ItemIsLocked : LanraZoBaseUserControl {
        protected PlaceHolder UserPlaceHolder;
        protected PlaceHolder ExpirationDatePlaceHolder;

        int _userID;
        string _firstName;
        string _lastName;
        DateTime _expirationDate;

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            SqlCommand command = DatabaseConnection.CreateCommand();
            command.CommandText = "dbo.GetItemLock";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@ItemID", SqlDbType.Int).Value = LanraZoItem.ItemID;
            // Output parameters carry the results rather than a result set; the NVarChar outputs
            // declare a size of 50 so the driver can size their buffers.
            SqlParameter parmUserID = command.Parameters.Add("@UserID", SqlDbType.Int);
            parmUserID.Direction = ParameterDirection.Output;
            SqlParameter parmFirstName = command.Parameters.Add("@FirstName", SqlDbType.NVarChar, 50);
            parmFirstName.Direction = ParameterDirection.Output;
            SqlParameter parmLastName = command.Parameters.Add("@LastName", SqlDbType.NVarChar, 50);
            parmLastName.Direction = ParameterDirection.Output;
            SqlParameter parmExpirationDate = command.Parameters.Add("@ExpirationDate", SqlDbType.DateTime);
            parmExpirationDate.Direction = ParameterDirection.Output;
            if (DatabaseConnection.State == System.Data.ConnectionState.Closed)
                DatabaseConnection.Open();
            // Output parameter values can be read only after the command has executed, which is
            // why the reads below follow this call.
            command.ExecuteNonQuery();

            _userID = Utility.GetInt(parmUserID.Value);
            _firstName = Utility.GetString(parmFirstName.Value);
            _lastName = Utility.GetString(parmLastName.Value);
            _expirationDate = Utility.GetDateTime(parmExpirationDate.Value);

            // The user block appears only when both names are non-empty; a lock with just one name
            // hides it.
            UserPlaceHolder.Visible = _firstName != "" && _lastName != "";
            // Utility.MinDate serves as the no-date marker, so the expiration area is hidden when
            // the converted value equals it.
            ExpirationDatePlaceHolder.Visible = _expirationDate != Utility.MinDate;
        }

        public int UserID {
            get { return _userID; }
        }

        public string FirstName {
            get { return _firstName; }
        }

        public string LastName {
            get { return _lastName; }
        }

        public DateTime ExpirationDate {
            get { return _expirationDate; }
        }

    }
}
