using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace LanraZo.Modules.Content
{
	/// <summary>
	/// Used as an empty control when something has been inserted on the admin site and
	/// nothing showed up on the view site.
	/// </summary>
	public class EmptyControl : LanraZoBaseUserControl {
		public EmptyControl() {

		}
	}
}
