/*
 * Sends every request for a page hosting this control to page.aspx for the current item's parent.
 */
using System;
using System.Data.SqlClient;
using System.Web;


namespace LanraZo.Modules.Content {
	public class RedirectToParent : LanraZoBaseUserControl {
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);

            Response.Redirect("page.aspx?item=" + this.LanraZoItem.ParentID);
        }
	} 
}
