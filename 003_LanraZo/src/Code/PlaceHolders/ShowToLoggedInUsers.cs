using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Code.PlaceHolders {
	
	/// <summary>
	/// This PlaceHolder has its visible property tied to the currently logged in user and hides it and its children when
	/// a user not logged in is viewing it.
	/// </summary>
	public class ShowToLoggedInUsers : PlaceHolder {

        /// <summary>
        /// Hides this placeholder if the user is not logged in
        /// </summary>
		protected override void OnPreRender(EventArgs e) {
		    Visible = ((LanraZoPage) Page).LanraZoUser.IsLoggedIn;
		    base.OnPreRender(e);
		}
	}
}
