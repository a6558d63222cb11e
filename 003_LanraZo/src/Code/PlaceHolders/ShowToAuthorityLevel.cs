using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Code.PlaceHolders {
	
	/// <summary>
	/// This PlaceHolder has its visible property tied to the currently logged in user's
	/// authority level.  It hides itself and its children if the user has a lower
	/// authority level than the AuthorityLevel property.
	/// </summary>
	public class ShowToAuthorityLevel : PlaceHolder {
        
        #region Properties

        private int _authorityLevel;

        /// <summary>
        /// The minimum authority level for which this placeholder will display
        /// </summary>
        public int AuthorityLevel {
            get { return _authorityLevel; }
            set {
                if (value < 0 || value > 5)
                    throw new ApplicationException("The AuthorityLevel property for the control " + ID + " must be between 0 and 5");
                _authorityLevel = value;
            }
        }

        #endregion 

        #region Methods

        /// <summary>
        /// Hides this placeholder if the user's authority is below the AuthorityLevel
        /// </summary>
		protected override void OnPreRender(EventArgs e) {
		    Visible = ((LanraZoPage)Page).UserAuthority >= AuthorityLevel;
		    base.OnPreRender(e);
		}

        #endregion
	}
}
