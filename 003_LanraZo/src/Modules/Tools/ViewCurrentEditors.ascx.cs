/*
 * Lists items currently locked for editing and lets a content admin switch editing on or off by
 * rewriting control paths in the loaded site configuration. For admins, OnLoad binds
 * dbo.GetItemsCurrentlyLocked to a repeater, or shows a placeholder when nothing is locked. It
 * also records in _isEditingEnabled whether any layout slot holds a control whose file ends in
 * /ContentToolBar.ascx. The slots checked are those of the site default type, each module's
 * default type and each module type. The toggle handler uses that flag to choose a direction.
 * ReplaceControls then rewrites matching control files between the enabled and disabled toolbar
 * paths, across the same set of lists the check walks. The change is made on in-memory config
 * objects, and nothing in this control writes it elsewhere.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;

namespace LanraZo.Modules.Tools {
	public class ViewCurrentEditors : LanraZoBaseUserControl {
		//controls
		protected System.Web.UI.WebControls.Repeater CurrentEditorsRepeater;
		protected System.Web.UI.WebControls.Button ToggleEditingButton;
		protected System.Web.UI.WebControls.PlaceHolder NoPagesAreBeingEditedPlaceHolder;

		//member variables
		private bool _isEditingEnabled;

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			// Wiring the handler in OnInit lets the button's postback event reach it after OnLoad
			// has run.
			ToggleEditingButton.Click += new EventHandler(ToggleEditingButton_Click);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			//security check
			if (!LanraZoUser.IsInGroup(LanraZoSiteConfig.GetGroupID("Content", "LanraZoAdmin")))
				return;

			//populate the controls
			SqlDataReader dr = null;
			// The finally block closes the reader even if binding throws, freeing the shared
			// connection.
			try {
				SqlCommand cmd = DatabaseConnection.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "dbo.GetItemsCurrentlyLocked";

				if (DatabaseConnection.State == ConnectionState.Closed)
					DatabaseConnection.Open();

				dr = cmd.ExecuteReader();
				CurrentEditorsRepeater.DataSource = dr;
				CurrentEditorsRepeater.DataBind();
			}
			finally {
				if (dr != null)
					dr.Close();
			}

			// The repeater's items already exist after DataBind, so the count is valid after the
			// reader is closed. With zero locked items, only the placeholder shows.
			NoPagesAreBeingEditedPlaceHolder.Visible = (CurrentEditorsRepeater.Items.Count == 0);
			CurrentEditorsRepeater.Visible = !(CurrentEditorsRepeater.Items.Count == 0);

			// This runs on every load, including the postback of the toggle button, so the click
			// handler sees the state from before the toggle.
			_isEditingEnabled = IsEditingEnabled();
			// The button text names the action a click will take, not the current state.
			ToggleEditingButton.Text = (_isEditingEnabled ? "Disable Editing" : "Enable Editing");
		}

		/// <summary>
		/// Returns true at the first slot list that holds the enabled toolbar. It checks the seven
		/// slots of the site default type, then of each module's default type, then of each type in
		/// that module. A null default type is skipped, and false means no list anywhere matched.
		/// </summary>
		private bool IsEditingEnabled() {
			//check the type controls...
			if (LanraZoSiteConfig.DefaultType != null) {
				if (
					IsEditControlInList(LanraZoSiteConfig.DefaultType.TopLeftControlList) ||
					IsEditControlInList(LanraZoSiteConfig.DefaultType.TopRightControlList) ||
					IsEditControlInList(LanraZoSiteConfig.DefaultType.MainLeftControlList) ||
					IsEditControlInList(LanraZoSiteConfig.DefaultType.MainMiddleControlList) ||
					IsEditControlInList(LanraZoSiteConfig.DefaultType.MainRightControlList) ||
					IsEditControlInList(LanraZoSiteConfig.DefaultType.BottomLeftControlList) ||
					IsEditControlInList(LanraZoSiteConfig.DefaultType.BottomRightControlList)
			) {
					return true;
				}
			}

			//...check the module controls
			foreach (LanraZoModuleConfig moduleConfig in LanraZoSiteConfig.ModuleList) {
				if (moduleConfig.DefaultType != null) {
					if (
						IsEditControlInList(moduleConfig.DefaultType.TopLeftControlList) ||
						IsEditControlInList(moduleConfig.DefaultType.TopRightControlList) ||
						IsEditControlInList(moduleConfig.DefaultType.MainLeftControlList) ||
						IsEditControlInList(moduleConfig.DefaultType.MainMiddleControlList) ||
						IsEditControlInList(moduleConfig.DefaultType.MainRightControlList) ||
						IsEditControlInList(moduleConfig.DefaultType.BottomLeftControlList) ||
						IsEditControlInList(moduleConfig.DefaultType.BottomRightControlList)
					) {
						return true;
					}
				}

				//check the type controls
				foreach (LanraZoTypeConfig typeConfig in moduleConfig.Types) {
					if (
						IsEditControlInList(typeConfig.TopLeftControlList) ||
						IsEditControlInList(typeConfig.TopRightControlList) ||
						IsEditControlInList(typeConfig.MainLeftControlList) ||
						IsEditControlInList(typeConfig.MainMiddleControlList) ||
						IsEditControlInList(typeConfig.MainRightControlList) ||
						IsEditControlInList(typeConfig.BottomLeftControlList) ||
						IsEditControlInList(typeConfig.BottomRightControlList)
					) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Matches by suffix, including the slash. For example,
		/// "/Controls/EditorDisabledContentToolBar.ascx" does not end in "/ContentToolBar.ascx", so
		/// a disabled toolbar counts as editing off.
		/// </summary>
		private bool IsEditControlInList(IList controlConfigList) {
			foreach (LanraZoControlConfig controlConfig in controlConfigList) {
				if (controlConfig.ControlFile.EndsWith("/ContentToolBar.ascx"))
					return true;
			}

			return false;
		}

		/// <summary>
		/// The check is repeated because the click event fires even when OnLoad returned early. In
		/// that case _isEditingEnabled stays false, and a click would otherwise turn editing on.
		/// </summary>
		private void ToggleEditingButton_Click(object sender, System.EventArgs e) {
			//security check
			if (!LanraZoUser.IsInGroup(LanraZoSiteConfig.GetGroupID("Content", "LanraZoAdmin")))
				return;

			// The flag was set by OnLoad in this same request, which runs before postback click
			// events.
			if (_isEditingEnabled) {
				//replace content toolbar with disabled content toolbar
				ReplaceControls("/ContentToolBar.ascx", "/EditorDisabledContentToolBar.ascx");

				// The text is set here because OnLoad already set it from the state before this
				// click.
				ToggleEditingButton.Text = "Enable Editing";
			}
			else {
				//replace disabled content toolbar with content toolbar
				ReplaceControls("/EditorDisabledContentToolBar.ascx", "/ContentToolBar.ascx");

				ToggleEditingButton.Text = "Disable Editing";
			}
		}

		/// <summary>
		/// Walks exactly the lists IsEditingEnabled checks, so a toggle reverses what that check
		/// detects.
		/// </summary>
		private void ReplaceControls(string controlToFind, string controlToReplaceWith) {
			//replace the controls in the type
			if (LanraZoSiteConfig.DefaultType != null) {
				ReplaceControlsInList(LanraZoSiteConfig.DefaultType.TopLeftControlList, controlToFind, controlToReplaceWith);
				ReplaceControlsInList(LanraZoSiteConfig.DefaultType.TopRightControlList, controlToFind, controlToReplaceWith);
				ReplaceControlsInList(LanraZoSiteConfig.DefaultType.MainLeftControlList, controlToFind, controlToReplaceWith);
				ReplaceControlsInList(LanraZoSiteConfig.DefaultType.MainMiddleControlList, controlToFind, controlToReplaceWith);
				ReplaceControlsInList(LanraZoSiteConfig.DefaultType.MainRightControlList, controlToFind, controlToReplaceWith);
				ReplaceControlsInList(LanraZoSiteConfig.DefaultType.BottomLeftControlList, controlToFind, controlToReplaceWith);
				ReplaceControlsInList(LanraZoSiteConfig.DefaultType.BottomRightControlList, controlToFind, controlToReplaceWith);
			}

			//replace the controls in the modules
			foreach (LanraZoModuleConfig moduleConfig in LanraZoSiteConfig.ModuleList) {
				if (moduleConfig.DefaultType != null) {
					ReplaceControlsInList(moduleConfig.DefaultType.TopLeftControlList, controlToFind, controlToReplaceWith);
					ReplaceControlsInList(moduleConfig.DefaultType.TopRightControlList, controlToFind, controlToReplaceWith);
					ReplaceControlsInList(moduleConfig.DefaultType.MainLeftControlList, controlToFind, controlToReplaceWith);
					ReplaceControlsInList(moduleConfig.DefaultType.MainMiddleControlList, controlToFind, controlToReplaceWith);
					ReplaceControlsInList(moduleConfig.DefaultType.MainRightControlList, controlToFind, controlToReplaceWith);
					ReplaceControlsInList(moduleConfig.DefaultType.BottomLeftControlList, controlToFind, controlToReplaceWith);
					ReplaceControlsInList(moduleConfig.DefaultType.BottomRightControlList, controlToFind, controlToReplaceWith);
				}

				//check the type controls
				foreach (LanraZoTypeConfig typeConfig in moduleConfig.Types) {
					ReplaceControlsInList(typeConfig.TopLeftControlList, controlToFind, controlToReplaceWith);
					ReplaceControlsInList(typeConfig.TopRightControlList, controlToFind, controlToReplaceWith);
					ReplaceControlsInList(typeConfig.MainLeftControlList, controlToFind, controlToReplaceWith);
					ReplaceControlsInList(typeConfig.MainMiddleControlList, controlToFind, controlToReplaceWith);
					ReplaceControlsInList(typeConfig.MainRightControlList, controlToFind, controlToReplaceWith);
					ReplaceControlsInList(typeConfig.BottomLeftControlList, controlToFind, controlToReplaceWith);
					ReplaceControlsInList(typeConfig.BottomRightControlList, controlToFind, controlToReplaceWith);
				}
			}
		}

		/// <summary>
		/// String.Replace swaps every occurrence in the path, not only the suffix. For example,
		/// "/Tools/ContentToolBar.ascx" becomes "/Tools/EditorDisabledContentToolBar.ascx", and the
		/// reverse call turns it back. Only a property of each element changes, so iterating the
		/// list while editing is allowed.
		/// </summary>
		private void ReplaceControlsInList(IList controls, string controlToFind, string controlToReplaceWith) {
			foreach (LanraZoControlConfig controlConfig in controls) {
				if (controlConfig.ControlFile.EndsWith(controlToFind)) {
					controlConfig.ControlFile = controlConfig.ControlFile.Replace(controlToFind, controlToReplaceWith);
				}
			}
		}
	}
}
