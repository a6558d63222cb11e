/*
 * Returns a user's profile as raw XML during page init. It reads UserID from the posted form,
 * calls the GetUserInformation service class in-process, writes User.ToString, then ends the
 * response so no page markup follows.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;
using LanraZo.WebServices.GetUserInformation;

namespace LanraZo.Modules.StaffDirectory
{
	public class GetUserInformationProcessPage : System.Web.UI.Page
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit (e);

			GetUserInformation getUserInformation = new GetUserInformation();
			// Convert.ToInt32 turns a missing UserID into 0 and throws FormatException on
			// non-numeric text.
			WebServices.GetUserInformation.User user = getUserInformation.GetInformation(Convert.ToInt32(Request.Form["UserID"]));
			
			Response.AddHeader("Content-Type", "text/xml");
			Response.Write(user.ToString());
			Response.Flush();
			Response.End();				
		}
	}
}
