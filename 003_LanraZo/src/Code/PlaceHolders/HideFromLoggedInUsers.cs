using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Code.PlaceHolders {
	
	/// <summary>
	/// This PlaceHolder has its visible property tied to the currently logged in user and hides it and its children when
	/// a logged in user is viewing it.
	/// </summary>
	public class HideFromLoggedInUsers : PlaceHolder {

        /// <summary>
        /// Hides this placeholder if the user is logged in
        /// </summary>
		protected override void OnPreRender(EventArgs e) {
		    Visible = !((LanraZoPage) Page).LanraZoUser.IsLoggedIn;
		    base.OnPreRender(e);
		}
	}
}
