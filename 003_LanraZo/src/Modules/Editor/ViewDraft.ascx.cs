/*
 * Shows the stored draft of the current item. On load it calls dbo.GetItemDraftContent with the
 * item id and reads only the first row. A row fills DraftTitle and DraftContent and appends the
 * draft title to the page title. Otherwise the no-draft placeholder is shown and the item's own
 * title is appended instead.
 */
namespace LanraZo.Modules.Editor {
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Net.Mail;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using LanraZo.Code;
    using LanraZo.Code.Controls;

    public class ViewDraft : LanraZoBaseUserControl {
        
        protected PlaceHolder NoDraftPlaceHolder;

        /// <summary>
        /// Defaults to an empty string, so anything reading DraftTitle gets "" when no draft row
        /// exists.
        /// </summary>
        string _draftTitle = string.Empty;
        string _draftContent = string.Empty;

        public ViewDraft() {
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            SqlDataReader dr  = null;
            try
            {
                SqlCommand command = DatabaseConnection.CreateCommand();
                command.CommandText = "dbo.GetItemDraftContent";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Clear();
                command.Parameters.Add("@ItemID", SqlDbType.Int).Value = LanraZoItem.ItemID;
                // The connection is shared through the base control and is opened only when
                // closed; this method closes only the reader, not the connection.
                if (DatabaseConnection.State == System.Data.ConnectionState.Closed)
                    DatabaseConnection.Open();
                dr = command.ExecuteReader();
                // Only the first row is used; any further rows are ignored.
                if (dr.Read()) {
                    DraftTitle = (string)dr["Title"];
                    DraftContent = (string)dr["Content"];
                    NoDraftPlaceHolder.Visible = false;
                    LanraZoPage.PageTitle += DraftTitle;
                } else {
                    NoDraftPlaceHolder.Visible = true;
                    LanraZoPage.PageTitle += LanraZoItem.Title;
                }
            }
            finally {
                // Runs even if the query or a cast throws, so the reader never stays open on the
                // shared connection.
                if (dr != null) dr.Close();
            }
        }

        public string DraftTitle {
            get { return _draftTitle; }
            set { _draftTitle = value; }
        }

        public string DraftContent {
            get { return _draftContent; }
            set { _draftContent = value; }
        }
    }
}
