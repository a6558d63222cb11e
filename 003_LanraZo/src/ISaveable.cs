/*
 * Contract for supplying a page's title, styles, head tags and body HTML for saving a page outside
 * the normal response.
 */
using System.Web;
using System.Web.UI;

namespace LanraZo
{
	public interface ISaveable
	{
		string GetPageTitle();
		string GetStyles();
		void WriteCustomHeadTags(HtmlTextWriter writer);
		void WriteBodyHTML(HtmlTextWriter writer);
	}
}
