/*
 * Grant search control. It supplies its own keyword box, results repeater, no-results placeholder
 * and fixed item type ID to the base library search. The search runs only on postback.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace LanraZo.Modules.Content {
	/// <summary>
	/// Performs grant searches.
	/// </summary>
	public class GrantLibrarySearch : BaseLibrarySearchControl {
		protected System.Web.UI.WebControls.TextBox GrantKeywordsTextBox;
		protected System.Web.UI.WebControls.PlaceHolder NoGrantResultsPlaceHolder;
		protected System.Web.UI.WebControls.Repeater GrantSearchResultsRepeater;
		protected System.Web.UI.WebControls.Button SearchButton;

		/// <summary>
		/// The first, non-postback request just renders the empty search form.
		/// </summary>
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			// If this is a postback, then try to perform a search
			if (IsPostBack) SearchLibrary();
		}

		protected override TextBox KeywordsTextBox {
			get { return GrantKeywordsTextBox; }
		}

		protected override PlaceHolder NoResultsPlaceHolder {
			get { return NoGrantResultsPlaceHolder; }
		}

		protected override Repeater SearchRepeater {
			get { return GrantSearchResultsRepeater; }
		}

		/// <summary>
		/// The fixed type ID that the base search receives for this library.
		/// </summary>
		protected override int LibraryItemTypeID {
			get { return 50; }
		}
	}
}
