/*
 * Two placeholder modes: hide content, or show it, for a given media type.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo
{
	public enum MediaPlaceHolderTypes
	{
		HideIfInMedia,
		ShowIfInMedia
	}
}
