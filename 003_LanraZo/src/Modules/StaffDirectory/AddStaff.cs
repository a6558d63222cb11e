/*
 * Starts adding a staff member by making the user pick a division, then hands off to the EditStaff
 * view with that division ID in the query string. Users below staff-directory authority 5 are sent
 * straight to EditStaff without a division.
 */
using System;
using System.Web.UI.WebControls;
using LanraZoBaseUserControl=LanraZo.LanraZoBaseUserControl;
using CachedDropDownList=LanraZo.Code.Controls.CachedDropDownList;

namespace LanraZo.Modules.StaffDirectory {
	public class AddStaff : LanraZoBaseUserControl {
		protected PlaceHolder			DivisionIsRequiredPlaceHolder;
		protected CachedDropDownList	DivisionDropDownList;
		protected Button				SubmitButton;

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			if(StaffDirectoryUtilities.GetStaffDirectoryAuthorityID(LanraZoUser, LanraZoSiteConfig) < 5)
				Response.Redirect(LanraZoPage.GetUrl("StaffDirectory", "EditStaff", false));

			SubmitButton.Click += new EventHandler(SubmitButton_Click);

			StaffDirectoryUtilities.InitializeDivisionDropDownList(DivisionDropDownList);
		}
	
		private void SubmitButton_Click(object sender, EventArgs e) {
			// An empty value is treated as no division chosen. The page shows the required message
			// instead of redirecting.
			if(DivisionDropDownList.SelectedItem.Value == "") {
				DivisionIsRequiredPlaceHolder.Visible = true;
			}
			else {
				Response.Redirect(LanraZoPage.GetUrl("StaffDirectory", "EditStaff", false) + "&divisionid=" + DivisionDropDownList.SelectedItem.Value);
			}
		}
	}
}
