/*
 * Drives the web form that creates, edits, submits, approves, deletes and tracks a single request,
 * keeping every value in page controls and hidden inputs because view state is switched off. Each
 * request runs OnInit, which sets role flags, fills the fiscal-year lists and wires handlers, and
 * then OnLoad. On a first visit OnLoad fills the form from the GetRequest stored procedure, or for
 * a new request from the user-information web service; on a postback it reads posted item fields.
 * It then derives read-only mode, button visibility and the status label from the submit, approval
 * and completion dates. Button handlers run after OnLoad, call stored procedures named with the
 * configured database prefix, and re-run the same visibility and status helpers so the page shows
 * the new state. Line items travel as RequestItem objects in _requestItems and reach the database
 * as one XML string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Configuration;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using LanraZo.WebServices.GetUserInformation;
using LanraZo.Code.Controls;

namespace LanraZo.Modules.DRSMISRequest
{
	/// <summary>
	/// Role flags set in OnInit decide what a user may see and change. Contacts can edit a request
	/// after submission and approve it, clerical users and contacts can edit the status section,
	/// and other users may open only requests where they are the requester or contact.
	/// </summary>
	public class EditRequest : LanraZoBaseUserControl
	{
		/// <summary>
		/// Database name read from app settings and put in front of every stored procedure name, so
		/// a setting X calls X.dbo.SaveRequest.
		/// </summary>
		private string _database;
		private string _header;
		/// <summary>
		/// Line items shown in RequestItemRepeater and saved as XML. They come from the second
		/// GetRequest result set on a first visit or from the posted Item fields on a postback, and
		/// the list is empty for a new request.
		/// </summary>
		private IList _requestItems;
		/// <summary>
		/// All twenty request-type check boxes, gathered in OnLoad so MakeRequestReadOnly can lock
		/// them in one loop.
		/// </summary>
		private ReadOnlyCheckBox[] _checkBoxes;
		/// <summary>
		/// Set by MakeRequestReadOnly; while it is true SetButtonVisibility hides MasterSaveButton.
		/// </summary>
		private bool _readonly;
		private bool _isRequester;
		/// <summary>
		/// True for the contact and admin groups, school ones included. Contacts can edit a
		/// submitted request, unsubmit it before approval, approve it and delete any request.
		/// </summary>
		private bool _isContact;
		/// <summary>
		/// Clerical users may open any request and edit its status section, but a submitted
		/// request's main fields stay read-only for them.
		/// </summary>
		private bool _isClerical;
		/// <summary>
		/// Used only by the access check in OnLoad and by SetDefaultContactPerson.
		/// </summary>
		private bool _isAdmin;
		private string _requesterUserName;

		//*********** Page Controls ************//
		
		protected System.Web.UI.WebControls.TextBox RequestStatusTextBox;

		// Request Header
		protected System.Web.UI.HtmlControls.HtmlInputHidden RequesterOrgUnitIDHiddenValue;
		protected System.Web.UI.WebControls.TextBox RequesterOrgUnitTextBox;
		protected System.Web.UI.HtmlControls.HtmlInputHidden RequesterDivisionIDHiddenValue;
		protected System.Web.UI.HtmlControls.HtmlInputHidden RequesterDivisionHiddenValue;
		protected System.Web.UI.HtmlControls.HtmlInputHidden RequesterLocationIDHiddenValue;
		protected System.Web.UI.HtmlControls.HtmlInputHidden RequesterLocationHiddenValue;
		protected System.Web.UI.WebControls.TextBox RequesterUserNameTextBox;
		protected System.Web.UI.WebControls.TextBox RequesterStreetAddressTextBox;
		protected System.Web.UI.WebControls.TextBox RequesterCityTextBox;
		protected System.Web.UI.WebControls.TextBox RequesterZipCodeTextBox;
		protected System.Web.UI.WebControls.TextBox RequesterPhoneTextBox;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ContactOrgUnitIDHiddenValue;
		protected System.Web.UI.WebControls.TextBox ContactOrgUnitTextBox;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ContactDivisionIDHiddenValue;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ContactDivisionHiddenValue;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ContactLocationIDHiddenValue;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ContactLocationHiddenValue;
		protected System.Web.UI.WebControls.TextBox ContactUserNameTextBox;
		protected System.Web.UI.WebControls.TextBox ContactStreetAddressTextBox;
		protected System.Web.UI.WebControls.TextBox ContactCityTextBox;
		protected System.Web.UI.WebControls.TextBox ContactZipCodeTextBox;
		protected System.Web.UI.WebControls.TextBox ContactPhoneTextBox;
		protected System.Web.UI.HtmlControls.HtmlInputHidden RecipientOrgUnitIDHiddenValue;
		protected System.Web.UI.WebControls.TextBox RecipientOrgUnitTextBox;
		protected ReadOnlyDropDownList RecipientBureauDropDownList;
		protected System.Web.UI.HtmlControls.HtmlInputHidden RecipientDivisionIDHiddenValue;
		protected System.Web.UI.HtmlControls.HtmlInputHidden RecipientDivisionHiddenValue;
		protected System.Web.UI.HtmlControls.HtmlInputHidden RecipientLocationIDHiddenValue;
		protected System.Web.UI.HtmlControls.HtmlInputHidden RecipientLocationHiddenValue;
		protected System.Web.UI.WebControls.TextBox RecipientStreetAddressTextBox;
		protected System.Web.UI.WebControls.TextBox RecipientCityTextBox;
		protected System.Web.UI.WebControls.TextBox RecipientZipCodeTextBox;
		protected System.Web.UI.WebControls.TextBox RecipientPhoneTextBox;
		protected System.Web.UI.WebControls.TextBox RecipientUserNameTextBox;

		// Header Buttons
		protected System.Web.UI.WebControls.PlaceHolder RequestStatusPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder LookupRequesterPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder LookupRecipientPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder LookupLocationCodePlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder LookupCostCenterCodePlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder LookupContactPlaceHolder;
		protected System.Web.UI.WebControls.PlaceHolder PrintingInstructionsPlaceHolder;
		/// <summary>
		/// Carries the request ID across postbacks. It is empty for a new request until SaveRequest
		/// writes back the ID the procedure returns.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden RequestIDHiddenValue;
		/// <summary>
		/// Set to "true" only by Submit and Approve. OnLoad clears it first, so the flag lasts for
		/// just one response.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden ShouldPrintRequestHiddenValue;
		/// <summary>
		/// Non-empty once the request is submitted. This value, not SubmitDateTextBox, drives
		/// read-only mode, the status section and most button visibility.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden SubmitDateHiddenValue;

		// Request Details
		protected System.Web.UI.WebControls.TextBox EstimatedCostTextBox;
		protected DropDownListWithOtherTextBox OrganizationDropDownList;
		protected DropDownListWithOtherTextBox SubProgramDropDownList;

		// Request Status Information
		protected System.Web.UI.WebControls.TextBox RequestStatusRequesterTextBox;
		protected System.Web.UI.WebControls.TextBox RequestStatusRecipientTextBox;
		protected System.Web.UI.WebControls.TextBox EntryDateTextBox;
		protected System.Web.UI.WebControls.TextBox SubmitDateTextBox;
		protected System.Web.UI.WebControls.TextBox ApprovalDateTextBox;
		protected ReadOnlyDropDownList DirectorApprovalDropDownList;		
		protected System.Web.UI.WebControls.TextBox DirectorApprovalDateTextBox;
		protected System.Web.UI.WebControls.TextBox MISConfirmationDateTextBox;
		protected System.Web.UI.WebControls.TextBox MISTaskNumberTextBox;
		protected System.Web.UI.WebControls.TextBox MISEstimatedCompletionDateTextBox;
		protected System.Web.UI.WebControls.TextBox MISCompletionDateTextBox;
		protected System.Web.UI.WebControls.TextBox BOANumberTextBox;
		protected System.Web.UI.WebControls.TextBox ActualCostTextBox;
		protected System.Web.UI.WebControls.TextBox RequestStatusCommentsTextBox;
		protected System.Web.UI.WebControls.Button RequestStatusSaveButton;
		protected System.Web.UI.WebControls.Button RequestStatusDoneButton;

		protected System.Web.UI.HtmlControls.HtmlInputHidden RequesterIDHiddenValue;
		protected System.Web.UI.WebControls.TextBox RequesterTextBox;
		protected System.Web.UI.WebControls.TextBox DeletedDateTextBox;
		protected System.Web.UI.WebControls.PlaceHolder DeletedStatusHolder;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ContactIDHiddenValue;
		protected System.Web.UI.WebControls.TextBox ContactTextBox;
		protected System.Web.UI.HtmlControls.HtmlInputHidden RecipientIDHiddenValue;
		protected System.Web.UI.WebControls.TextBox RecipientTextBox;
		protected System.Web.UI.WebControls.TextBox RecipientLocationCodeTextBox;
		protected System.Web.UI.WebControls.TextBox CPUTagTextBox;
		protected System.Web.UI.WebControls.TextBox ProjectProgramTextBox;
		protected DropDownListWithOtherTextBox CARSAppropriationCodeDropDownList;
		protected ReadOnlyDropDownList StateFiscalYearDropDownList;		
		protected ReadOnlyDropDownList GrantFiscalYearDropDownList;
		protected System.Web.UI.WebControls.TextBox FundingSourceTextBox;
		protected System.Web.UI.WebControls.TextBox CostCenterCodeTextBox;
		protected System.Web.UI.WebControls.TextBox NarrativeDescriptionTextBox;
		protected ReadOnlyCheckBox VoiceLineCheckBox;
		protected ReadOnlyCheckBox PhoneJackCheckBox;
		protected ReadOnlyCheckBox PhoneSetCheckBox;
		protected ReadOnlyCheckBox VoiceMailCheckBox;
		protected ReadOnlyCheckBox FaxLineCheckBox;
		protected ReadOnlyCheckBox LanJackCheckBox;
		protected ReadOnlyCheckBox TelecomRemovalCheckBox;
		protected ReadOnlyCheckBox TelecomRelocationCheckBox;
		protected ReadOnlyCheckBox PagerCheckBox;
		protected ReadOnlyCheckBox CellPhoneCheckBox;
		protected ReadOnlyCheckBox CreditCardCheckBox;
		protected ReadOnlyCheckBox TelecomOtherCheckBox;
		protected ReadOnlyCheckBox HardwareCheckBox;
		protected ReadOnlyCheckBox SoftwareCheckBox;
		protected ReadOnlyCheckBox InstallationCheckBox;
		protected ReadOnlyCheckBox DataProcessingRelocationCheckBox;
		protected ReadOnlyCheckBox DataProcessingRemovalCheckBox;
		protected ReadOnlyCheckBox RLNCheckBox;
		protected ReadOnlyCheckBox InternetCheckBox;
		protected ReadOnlyCheckBox DataProcessingOtherCheckBox;
		protected System.Web.UI.WebControls.Repeater RequestItemRepeater;
		protected System.Web.UI.WebControls.Repeater BlankItemRepeater;
		protected System.Web.UI.WebControls.TextBox JustificationTextBox;
		protected System.Web.UI.WebControls.Button SaveButton;
		protected System.Web.UI.WebControls.Button SubmitButton;
		protected System.Web.UI.WebControls.Button UnSubmitButton;
		protected System.Web.UI.WebControls.Button ApproveButton;
		protected System.Web.UI.WebControls.Button DeleteButton;
		protected System.Web.UI.WebControls.Button DoneButton;
		protected System.Web.UI.WebControls.Button MasterSaveButton;

		/// <summary>
		/// One line item holds either a free-text name or a type triple, plus a quantity.
		/// GetRequestItemsFromFormCollection raises that quantity when the same item is posted
		/// twice.
		/// </summary>
		private class RequestItem
		{
			private string _requestItemName;
			private string _equipmentType;
			private string _categoryType;
			private string _subCategoryType;
			private int _quantity;
			
			public RequestItem( string requestItemName, string equipmentType, string categoryType,
								string subCategoryType, int quantity )
			{
				_requestItemName = requestItemName;
				_equipmentType = equipmentType;
				_categoryType = categoryType;
				_subCategoryType = subCategoryType;
				_quantity = quantity;
			}
			
			public string RequestItemName
			{
				get
				{
					return _requestItemName;
				}
			}
			
			public string EquipmentType
			{
				get
				{
					return _equipmentType;
				}
			}

			public string CategoryType
			{
				get
				{
					return _categoryType;
				}
			}
			
			public string SubCategoryType
			{
				get
				{
					return _subCategoryType;
				}
			}
			
			public int Quantity
			{
				get
				{
					return _quantity;
				}
				
				set
				{
					_quantity = value;
				}
			}
			
			/// <summary>
			/// When all three type fields are empty on both sides, two items match by name.
			/// Otherwise they match only when all three types are equal, and names are ignored. For
			/// example, two rows typed Hardware/Monitor/X with different names count as one item.
			/// </summary>
			public override bool Equals( object obj )
			{
				RequestItem compareObject = obj as RequestItem;
				if ( compareObject == null )
					return false;
				else if ( compareObject.EquipmentType == String.Empty && compareObject.CategoryType == String.Empty && compareObject.SubCategoryType == String.Empty
					&& EquipmentType == String.Empty && CategoryType == String.Empty && SubCategoryType == String.Empty )
					return compareObject.RequestItemName == RequestItemName;
				else
					return compareObject.EquipmentType == EquipmentType && compareObject.CategoryType == CategoryType && compareObject.SubCategoryType == SubCategoryType;
			}
			
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
		}
		
			
		public EditRequest()
		{
			_database = System.Configuration.ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];

			ReadOnly = false;
			Header = String.Empty;
			_requestItems = new ArrayList();
			_requesterUserName = String.Empty;
		}

		#region Control Initalization and Event Wireups

		/// <summary>
		/// Runs before OnLoad on every request. Because view state is turned off, role flags, year
		/// list items and handlers are rebuilt here each time; posted text and hidden-input values
		/// still come back through the form.
		/// </summary>
		protected override void OnInit( EventArgs e )
		{
			base.OnInit( e );
			
			this.EnableViewState = false;

			_isRequester = ( LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestUser" )) || LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestSchoolUser" )) );
			// A school admin counts as both a contact and an admin. That sends
			// SetDefaultContactPerson to the group lookup instead of using the user as contact.
			_isContact = ( LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestContact" ) ) ||
				LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestSchoolContact" ) ) ||
				LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestAdmin" ) ) ) ||
				LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestSchoolAdmin" ) );
						
			_isClerical = ( LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestClerical" ) ) );
			_isAdmin = ( LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISSystemRequestAdmin" ) ) ) || LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestSchoolAdmin" ) );
			
			// Must run before OnLoad, which selects the stored fiscal years by value in these
			// lists.
			InitializeYearDropDownLists();

			// Events
			SaveButton.Click += new EventHandler( SaveButton_Click );
			SubmitButton.Click += new EventHandler( SubmitButton_Click );
			UnSubmitButton.Click += new EventHandler( UnSubmitButton_Click );
			DeleteButton.Click += new EventHandler( DeleteButton_Click );
			ApproveButton.Click += new EventHandler( ApproveButton_Click );
			DoneButton.Click += new EventHandler( DoneButton_Click );
			RequestStatusSaveButton.Click += new EventHandler( RequestStatusSaveButton_Click );
			RequestStatusDoneButton.Click += new EventHandler( RequestStatusDoneButton_Click );
			MasterSaveButton.Click += new EventHandler( MasterSaveButton_Click );
		}

		/// <summary>
		/// Adds one item per year from 2002 through next year, showing the last two digits and
		/// keeping the full year as the value, so 2002 shows as "02". If the current year is Y, the
		/// last item is Y+1. The state list preselects Y+1 from July on, when now plus six months
		/// crosses into the next year, and Y before that. The grant list switches to Y+1 from
		/// October.
		/// </summary>
		private void InitializeYearDropDownLists()
		{
			int start;
			int end;

			start = 2002;
			end = DateTime.Now.Year;

			// Using end + 2 as the bound makes next year the last item added.
			for( ; start < end + 2; start++ )
			{
				StateFiscalYearDropDownList.Items.Add( new System.Web.UI.WebControls.ListItem( start.ToString().Substring( 2 ), start.ToString() ) );
				GrantFiscalYearDropDownList.Items.Add( new System.Web.UI.WebControls.ListItem( start.ToString().Substring( 2 ), start.ToString() ) );
				
				if( start == DateTime.Now.AddMonths( 6 ).Year )
					StateFiscalYearDropDownList.SelectedIndex = StateFiscalYearDropDownList.Items.Count - 1;

				if( start == DateTime.Now.AddMonths( 3 ).Year )
					GrantFiscalYearDropDownList.SelectedIndex = GrantFiscalYearDropDownList.Items.Count - 1;
			}
		}

		/// <summary>
		/// Limits the recipient bureaus by group. School users, contacts and admins lose Admin,
		/// BFS, BBS and HSP, while the other request groups lose ISVI, ISD and ICRE-R. When the
		/// current selection is one of the excluded values, the list is locked read-only instead,
		/// so the stored value is kept and shown. The school test runs first, so a user in both
		/// kinds of group gets the school rule, and users in none of these groups keep the full
		/// list.
		/// </summary>
		private void RemoveBureaus()
		{
			string selectedValue;

			// Read before any removal, so it reflects the value loaded from the database or posted
			// back.
			selectedValue = RecipientBureauDropDownList.SelectedItem.Value;

			if( LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestSchoolUser" ) ) || LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestSchoolContact" ) ) ||  LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestSchoolAdmin" ) ) )
			{
				if( selectedValue == "Admin" || selectedValue == "BFS" || selectedValue == "BBS" || selectedValue == "HSP" )
					RecipientBureauDropDownList.ReadOnly = true;
				else
				{
					RecipientBureauDropDownList.Items.Remove( RecipientBureauDropDownList.Items.FindByValue( "Admin" ) );
					RecipientBureauDropDownList.Items.Remove( RecipientBureauDropDownList.Items.FindByValue( "BFS" ) );
					RecipientBureauDropDownList.Items.Remove( RecipientBureauDropDownList.Items.FindByValue( "BBS" ) );
					RecipientBureauDropDownList.Items.Remove( RecipientBureauDropDownList.Items.FindByValue( "HSP" ) );
				}
			}
			else if( LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestUser" ) ) || LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestContact" ) ) ||  LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestAdmin" ) ) || LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestClerical" ) )  )
			{
				if( selectedValue == "ISVI" || selectedValue == "ISD" || selectedValue == "ICRE-R" )
					RecipientBureauDropDownList.ReadOnly = true;
				else
				{
					RecipientBureauDropDownList.Items.Remove( RecipientBureauDropDownList.Items.FindByValue( "ISVI" ) );
					RecipientBureauDropDownList.Items.Remove( RecipientBureauDropDownList.Items.FindByValue( "ISD" ) );
					RecipientBureauDropDownList.Items.Remove( RecipientBureauDropDownList.Items.FindByValue( "ICRE-R" ) );
				}
			}
		}

		/// <summary>
		/// Follows the same lock-or-remove pattern as RemoveBureaus for appropriation codes.
		/// DRSMISRequestUser members and school users each get a fixed list of codes they cannot
		/// assign, matched by exact value; other users keep every code.
		/// </summary>
		private void RemoveCARSAppropriationCodes()
		{
			string[] unAssignableCodes = null;

			if( LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestUser" ) ) )
			{
				unAssignableCodes = new string[] { "300811910", "327981910", "407981910", "500011200", "500011300", "500011500",
					"500011700", "510011700", "700011200", "700011500", "700011700", "700811900", "835024900" };
			}
			else if( LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestSchoolUser" ) ) )
			{
				unAssignableCodes = new string[] { "160811500 Hardware", "160811200 Software", "160811500 & 160811200",
					"160811700 Telecom" };
			}

			if( unAssignableCodes == null )
				return;

			// Each listed code is checked in turn. The one matching the current selection locks
			// the list and the rest are removed, so a locked list still loses the other listed
			// codes.
			foreach( string code in unAssignableCodes )
			{
				if( CARSAppropriationCodeDropDownList.SelectedItem.Value == code )
					CARSAppropriationCodeDropDownList.ReadOnly = true;
				else
					CARSAppropriationCodeDropDownList.Items.Remove( CARSAppropriationCodeDropDownList.Items.FindByValue( code ) );
			}
		}

		#endregion

		#region Initalization of Information

		/// <summary>
		/// Builds the form state for both first visits and postbacks. It must finish before the
		/// button handlers, which ASP.NET raises after Load, because they rely on _requestItems and
		/// the flags set here.
		/// </summary>
		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );
			
			_checkBoxes = new ReadOnlyCheckBox[] {	VoiceLineCheckBox, PhoneJackCheckBox, PhoneSetCheckBox, VoiceMailCheckBox, FaxLineCheckBox,
													LanJackCheckBox, TelecomRemovalCheckBox, TelecomRelocationCheckBox, PagerCheckBox, CellPhoneCheckBox, CreditCardCheckBox, TelecomOtherCheckBox,
													HardwareCheckBox, SoftwareCheckBox, InstallationCheckBox, DataProcessingRelocationCheckBox, DataProcessingRemovalCheckBox, RLNCheckBox, InternetCheckBox, DataProcessingOtherCheckBox };

			// The query string is read only on a first visit. After that the ID travels in the
			// hidden input, including after a save assigns a new one.
			if( !IsPostBack && Utility.IsInt( Request.QueryString[ "RequestID" ] ) )
				RequestIDHiddenValue.Value = Request.QueryString[ "RequestID" ];

			// Users outside the contact, clerical and admin groups may open an existing request
			// only as its requester or contact. Otherwise Response.Redirect ends the request here.
			if( RequestIDHiddenValue.Value != String.Empty && !_isContact && !_isClerical && !_isAdmin && !IsRequestOfUser( false ) )
				RedirectToHomePage();

			// On a postback, text boxes and hidden inputs reload from the posted form. Items do
			// not, so they are rebuilt from the posted Item, Quantity and type keys by
			// GetRequestItemsFromFormCollection.
			if( !IsPostBack )
			{
				if( RequestIDHiddenValue.Value != String.Empty )
					GetRequestInformationFromDatabase();
				else
				{
					// For a new request the current user becomes the requester. The contact is
					// chosen before the web-service lookups because the second lookup parses
					// ContactIDHiddenValue.
					RequesterIDHiddenValue.Value = LanraZoUser.UserID.ToString();
					RequesterTextBox.Text = LanraZoUser.FirstName + " " + LanraZoUser.LastName;

					SetDefaultContactPerson();

					LanraZo.WebServices.GetUserInformation.GetUserInformation userInformation = new LanraZo.WebServices.GetUserInformation.GetUserInformation();

					// Request Header
					InitializeUserInformation( userInformation.GetInformation( LanraZoUser.UserID ),
						RequesterDivisionIDHiddenValue, RequesterDivisionHiddenValue,
						RequesterOrgUnitIDHiddenValue, RequesterOrgUnitTextBox,
						RequesterLocationIDHiddenValue, RequesterLocationHiddenValue,
						RequesterStreetAddressTextBox, RequesterCityTextBox,
						RequesterZipCodeTextBox, RequesterPhoneTextBox, RequesterUserNameTextBox );

					LanraZo.WebServices.GetUserInformation.GetUserInformation contactInformation = new LanraZo.WebServices.GetUserInformation.GetUserInformation();

					InitializeUserInformation( userInformation.GetInformation( Convert.ToInt32( ContactIDHiddenValue.Value ) ),
						ContactDivisionIDHiddenValue, ContactDivisionHiddenValue,
						ContactOrgUnitIDHiddenValue, ContactOrgUnitTextBox,
						ContactLocationIDHiddenValue, ContactLocationHiddenValue,
						ContactStreetAddressTextBox, ContactCityTextBox,
						ContactZipCodeTextBox, ContactPhoneTextBox, ContactUserNameTextBox );
						
					// Releases the web-service proxy once both lookups are done.
					userInformation.Dispose();
				}
			}
			else
				GetRequestItemsFromFormCollection();

			// Read-only mode is applied before SetButtonVisibility, which reads the ReadOnly flag.
			// SetRequestStatus must also come first, because for a deleted request it shows
			// DeletedStatusHolder, which SetButtonVisibility checks to hide the editing buttons.
			RequestStatusPlaceHolder.Visible = ShouldShowRequestStatusPlaceHolder();
			if( ShouldRequestBeReadOnly() )
				MakeRequestReadOnly();
			if( ShouldRequestStatusBeReadOnly() )
				MakeRequestStatusReadOnly();

			ShouldPrintRequestHiddenValue.Value = String.Empty;
			SetRequestStatus();
			SetButtonVisibility();
			SetHeaderText();

			// Binds the items after they are loaded above; the blank repeater then tops up the
			// rows.
			RequestItemRepeater.DataSource = _requestItems;
			RequestItemRepeater.DataBind();
			InitializeBlankItemRepeater();
			
			// Copies the names into the status section so it matches the header, for new requests
			// as well.
			RequestStatusRequesterTextBox.Text = RequesterTextBox.Text;
			RequestStatusRecipientTextBox.Text = RecipientTextBox.Text;

			// Runs after the stored values are selected, so the lock-or-remove choice sees the
			// real selection.
			RemoveBureaus();
			RemoveCARSAppropriationCodes();
		}

		/// <summary>
		/// Derives every action button from the submit date, approval date, request ID and role.
		/// For example, a saved, submitted but unapproved request shows Unsubmit, Approve, Delete,
		/// Done and MasterSave to a contact, but only Done to its requester.
		/// </summary>
		private void SetButtonVisibility()
		{
			SubmitButton.Visible = ( SubmitDateHiddenValue.Value == String.Empty );
			UnSubmitButton.Visible = ( SubmitDateHiddenValue.Value != String.Empty && ApprovalDateTextBox.Text == String.Empty && _isContact );
			ApproveButton.Visible = ( SubmitDateHiddenValue.Value != String.Empty && _isContact );
			DeleteButton.Visible = ( RequestIDHiddenValue.Value != String.Empty && ( SubmitDateHiddenValue.Value == String.Empty || _isContact ));
			
			DoneButton.Visible = ( RequestIDHiddenValue.Value != String.Empty );

			// After submission the single SaveButton gives way to MasterSaveButton, which saves
			// both sections.
			MasterSaveButton.Visible = ( ShouldShowRequestStatusPlaceHolder() && !ReadOnly );
			SaveButton.Visible = !ShouldShowRequestStatusPlaceHolder();

			// A deleted request keeps only DoneButton.
			if( DeletedStatusHolder.Visible )
			{
				SaveButton.Visible = false;
				SubmitButton.Visible = false;
				UnSubmitButton.Visible = false;
				ApproveButton.Visible = false;
				DeleteButton.Visible = false;
				MasterSaveButton.Visible = false;
			}
		}

		/// <summary>
		/// Copies a web-service user record into one header block. Only the first org unit and the
		/// first location are used, and when a list is empty the matching fields keep whatever they
		/// held. The phone starts as the location's phone, is replaced by the user's first own
		/// number when there is one, and is then formatted with Utility.GetPhone.
		/// </summary>
		private void InitializeUserInformation( WebServices.GetUserInformation.User user, System.Web.UI.HtmlControls.HtmlInputHidden DivisionID,
			System.Web.UI.HtmlControls.HtmlInputHidden DivisionName, System.Web.UI.HtmlControls.HtmlInputHidden orgUnitID,
			TextBox SectionName, HtmlInputHidden LocationID, 
			HtmlInputHidden LocationName, System.Web.UI.WebControls.TextBox StreetAddress, System.Web.UI.WebControls.TextBox City,
			System.Web.UI.WebControls.TextBox ZipCode, System.Web.UI.WebControls.TextBox Phone, System.Web.UI.WebControls.TextBox userName  )
		{	
			DivisionID.Value = user.DivisionID.ToString();
			DivisionName.Value = user.DivisionName;

			userName.Text = user.UserName;

			if( user.OrgUnits.Count > 0 )
			{
				OrgUnit orgUnit = (OrgUnit) user.OrgUnits[ 0 ];
				orgUnitID.Value = orgUnit.OrgUnitID.ToString();
				SectionName.Text = orgUnit.Name.Trim();
			}

			string phone = String.Empty;

			if( user.Locations.Count > 0 )
			{
				Location location = (Location) user.Locations[ 0 ];
				LocationID.Value = location.LocationID.ToString();
				LocationName.Value = location.Name;
				StreetAddress.Text = location.StreetAddress;
				City.Text = location.City;
				ZipCode.Text = location.ZipCode;
				phone = location.Phone;
			}
 
			if( user.PhoneNumbers.Count > 0 )
				phone = ( (PhoneNumber) user.PhoneNumbers[ 0 ] ).Phone;

			Phone.Text = Utility.GetPhone( phone ); 
		}

		/// <summary>
		/// Called again after saves because a new request gets its ID only then, which turns "Add
		/// New Request" into "Edit Request #n".
		/// </summary>
		private void SetHeaderText()
		{
			if( RequestIDHiddenValue.Value != String.Empty )
				Header = "Edit Request #" + RequestIDHiddenValue.Value;
			else
				Header = "Add New Request";
		}

		private bool ShouldShowRequestStatusPlaceHolder()
		{
			return SubmitDateHiddenValue.Value != String.Empty;
		}

		/// <summary>
		/// A submitted request is frozen for everyone but contacts. Clerical users see it read-only
		/// even though they can still edit its status.
		/// </summary>
		private bool ShouldRequestBeReadOnly()
		{
			return SubmitDateHiddenValue.Value != String.Empty && !_isContact;
		}
		
		/// <summary>
		/// Status fields are editable only for clerical users and contacts, whether or not the
		/// request is submitted.
		/// </summary>
		private bool ShouldRequestStatusBeReadOnly()
		{
			return ( !_isClerical && !_isContact );
		}

		/// <summary>
		/// Reads the three result sets of GetRequest in order: one header row, then the line items,
		/// then the checked request types. Nullable dates and costs become empty strings. Columns
		/// read with a plain (string) cast must be non-null, because casting DBNull throws
		/// InvalidCastException.
		/// </summary>
		private void GetRequestInformationFromDatabase()
		{
			SqlDataReader results = null;
			
			try
			{
				// Uses the control's shared DatabaseConnection, opening it only when it is closed.
				SqlCommand command = DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _database + ".dbo.GetRequest";
				
				command.Parameters.Clear();
				command.Parameters.Add( "@RequestID", SqlDbType.Int ).Value = Convert.ToInt32( RequestIDHiddenValue.Value );

				if( DatabaseConnection.State == ConnectionState.Closed )
					DatabaseConnection.Open();

				results = command.ExecuteReader();

				if( results.Read() )
				{
					EntryDateTextBox.Text = ( DBNull.Value == results["EntryDate"] ) ? String.Empty : Convert.ToDateTime( results["EntryDate"] ).ToShortDateString();
					SubmitDateTextBox.Text = ( DBNull.Value == results["SubmitDate"] ) ? String.Empty : Convert.ToDateTime( results["SubmitDate"] ).ToShortDateString();
					// Same value as the visible submit date, copied into the hidden input that
					// later postbacks read to decide the request's state.
					SubmitDateHiddenValue.Value = ( DBNull.Value == results["SubmitDate"] ) ? String.Empty : Convert.ToDateTime( results["SubmitDate"] ).ToShortDateString();
					ApprovalDateTextBox.Text = ( DBNull.Value == results["ApprovalDate"] ) ? String.Empty : Convert.ToDateTime( results["ApprovalDate"] ).ToShortDateString();
					// FindByValue returns null for an unknown value, and IndexOf then gives -1.
					DirectorApprovalDropDownList.SelectedIndex = DirectorApprovalDropDownList.Items.IndexOf( DirectorApprovalDropDownList.Items.FindByValue( (string) results[ "DirectorApproval" ] ) );
					DirectorApprovalDateTextBox.Text = ( DBNull.Value == results["DirectorApprovalDate"] ) ? String.Empty : Convert.ToDateTime( results["DirectorApprovalDate"] ).ToShortDateString();
					MISConfirmationDateTextBox.Text = ( DBNull.Value == results["MISConfirmationDate"] ) ? String.Empty : Convert.ToDateTime( results["MISConfirmationDate"] ).ToShortDateString();
					MISTaskNumberTextBox.Text = (string) results[ "MISTaskNumber" ];
					MISEstimatedCompletionDateTextBox.Text = ( DBNull.Value == results["MISEstimatedCompletionDate"] ) ? String.Empty : Convert.ToDateTime( results["MISEstimatedCompletionDate"] ).ToShortDateString();
					MISCompletionDateTextBox.Text = ( DBNull.Value == results["MISCompletionDate"] ) ? String.Empty : Convert.ToDateTime( results["MISCompletionDate"] ).ToShortDateString();
					BOANumberTextBox.Text = (string) results[ "BOANumber" ];
					// Costs are shown with a leading dollar sign, so 125.5 becomes "$125.5"; the
					// save handlers strip the sign again before converting.
					ActualCostTextBox.Text = ( DBNull.Value == results["ActualCost"] ) ? String.Empty : "$" + Convert.ToDouble( results["ActualCost"] ).ToString();
					RequestStatusCommentsTextBox.Text = (string) results[ "RequestStatusComments" ];

					RequesterIDHiddenValue.Value = Convert.ToString( results[ "RequesterID" ] );
					RequesterUserNameTextBox.Text = (string) results[ "RequesterUserName" ];
					DeletedDateTextBox.Text = ( DBNull.Value == results["DeletedDate"] ) ? String.Empty : Convert.ToDateTime( results["DeletedDate"] ).ToShortDateString();
					RequesterTextBox.Text = (string) results[ "RequesterName" ];
					RequestStatusRequesterTextBox.Text = RequesterTextBox.Text;
					RequesterDivisionIDHiddenValue.Value = DBNull.Value == results[ "RequesterDivisionID" ] ? String.Empty : Convert.ToString( results[ "RequesterDivisionID" ] );
					RequesterOrgUnitIDHiddenValue.Value = DBNull.Value == results[ "RequesterSectionID" ] ? String.Empty : Convert.ToString( results[ "RequesterSectionID" ] );
					RequesterLocationIDHiddenValue.Value = DBNull.Value == results[ "RequesterLocationID" ] ? String.Empty : Convert.ToString( results[ "RequesterLocationID" ] );
					RequesterDivisionHiddenValue.Value = DBNull.Value == results[ "RequesterDivision" ] ? String.Empty : Convert.ToString( results[ "RequesterDivision" ] );
					RequesterOrgUnitTextBox.Text = DBNull.Value == results[ "RequesterSection" ] ? String.Empty : Convert.ToString( results[ "RequesterSection" ] );
					RequesterLocationHiddenValue.Value = DBNull.Value == results[ "RequesterLocation" ] ? String.Empty : Convert.ToString( results[ "RequesterLocation" ] );
					RequesterStreetAddressTextBox.Text = DBNull.Value == results[ "RequesterAddress" ] ? String.Empty : Convert.ToString( results[ "RequesterAddress" ] );
					RequesterCityTextBox.Text = DBNull.Value == results[ "RequesterCity" ] ? String.Empty : Convert.ToString( results[ "RequesterCity" ] );
					RequesterZipCodeTextBox.Text = DBNull.Value == results[ "RequesterZipCode" ] ? String.Empty : Convert.ToString( results[ "RequesterZipCode" ] );
					RequesterPhoneTextBox.Text = DBNull.Value == results[ "RequesterPhone" ] ? String.Empty : Utility.GetPhone( Convert.ToString( results[ "RequesterPhone" ] ) );

					ContactIDHiddenValue.Value = Convert.ToString( results[ "ContactID" ] );
					ContactUserNameTextBox.Text = (string) results[ "ContactUserName" ];
					ContactTextBox.Text = (string) results[ "ContactName" ];
					ContactDivisionIDHiddenValue.Value = DBNull.Value == results[ "ContactDivisionID" ] ? String.Empty : Convert.ToString( results[ "ContactDivisionID" ] );
					ContactOrgUnitIDHiddenValue.Value = DBNull.Value == results[ "ContactSectionID" ] ? String.Empty : Convert.ToString( results[ "ContactSectionID" ] );
					ContactLocationIDHiddenValue.Value = DBNull.Value == results[ "ContactLocationID" ] ? String.Empty : Convert.ToString( results[ "ContactLocationID" ] );
					ContactDivisionHiddenValue.Value = DBNull.Value == results[ "ContactDivision" ] ? String.Empty : Convert.ToString( results[ "ContactDivision" ] );
					ContactOrgUnitTextBox.Text = DBNull.Value == results[ "ContactSection" ] ? String.Empty : Convert.ToString( results[ "ContactSection" ] );
					ContactLocationHiddenValue.Value = DBNull.Value == results[ "ContactLocation" ] ? String.Empty : Convert.ToString( results[ "ContactLocation" ] );
					ContactStreetAddressTextBox.Text = DBNull.Value == results[ "ContactAddress" ] ? String.Empty : Convert.ToString( results[ "ContactAddress" ] );
					ContactCityTextBox.Text = DBNull.Value == results[ "ContactCity" ] ? String.Empty : Convert.ToString( results[ "ContactCity" ] );
					ContactZipCodeTextBox.Text = DBNull.Value == results[ "ContactZipCode" ] ? String.Empty : Convert.ToString( results[ "ContactZipCode" ] );
					ContactPhoneTextBox.Text = DBNull.Value == results[ "ContactPhone" ] ? String.Empty : Utility.GetPhone( Convert.ToString( results[ "ContactPhone" ] ) );

					RecipientIDHiddenValue.Value = Convert.ToString( results[ "RecipientID" ] );
					RecipientTextBox.Text = (string) results[ "RecipientName" ];
					RequestStatusRecipientTextBox.Text = RecipientTextBox.Text;
					RecipientDivisionIDHiddenValue.Value = DBNull.Value == results[ "RecipientDivisionID" ] ? String.Empty : Convert.ToString( results[ "RecipientDivisionID" ] );
					RecipientOrgUnitIDHiddenValue.Value = DBNull.Value == results[ "RecipientSectionID" ] ? String.Empty : Convert.ToString( results[ "RecipientSectionID" ] );
					RecipientLocationIDHiddenValue.Value = DBNull.Value == results[ "RecipientLocationID" ] ? String.Empty : Convert.ToString( results[ "RecipientLocationID" ] );
					RecipientDivisionHiddenValue.Value = DBNull.Value == results[ "RecipientDivision" ] ? String.Empty : Convert.ToString( results[ "RecipientDivision" ] );
					RecipientBureauDropDownList.SelectedIndex = RecipientBureauDropDownList.Items.IndexOf( RecipientBureauDropDownList.Items.FindByValue( Convert.ToString( results[ "RecipientBureau" ] ) ) );
					RecipientOrgUnitTextBox.Text = DBNull.Value == results[ "RecipientSection" ] ? String.Empty : Convert.ToString( results[ "RecipientSection" ] );
					RecipientLocationHiddenValue.Value = DBNull.Value == results[ "RecipientLocation" ] ? String.Empty : Convert.ToString( results[ "RecipientLocation" ] );
					RecipientStreetAddressTextBox.Text = DBNull.Value == results[ "RecipientAddress" ] ? String.Empty : Convert.ToString( results[ "RecipientAddress" ] );
					RecipientCityTextBox.Text = DBNull.Value == results[ "RecipientCity" ] ? String.Empty : Convert.ToString( results[ "RecipientCity" ] );
					RecipientZipCodeTextBox.Text = DBNull.Value == results[ "RecipientZipCode" ] ? String.Empty : Convert.ToString( results[ "RecipientZipCode" ] );
					RecipientPhoneTextBox.Text = DBNull.Value == results[ "RecipientPhone" ] ? String.Empty : Utility.GetPhone( Convert.ToString( results[ "RecipientPhone" ] ) );
					RecipientUserNameTextBox.Text = DBNull.Value == results[ "RecipientUserName" ] ? String.Empty : Convert.ToString( results[ "RecipientUserName" ] );
					RecipientLocationCodeTextBox.Text = (string) results[ "RecipientLocationCode" ];
					CPUTagTextBox.Text = (string) results[ "RecipientCPUTag" ];
					ProjectProgramTextBox.Text = (string) results[ "RecipientProjectProgram" ];
					CARSAppropriationCodeDropDownList.Text = (string) results[ "CARSAppropriationCode" ];
					StateFiscalYearDropDownList.SelectedIndex = StateFiscalYearDropDownList.Items.IndexOf( StateFiscalYearDropDownList.Items.FindByValue( Convert.ToString( results[ "StateFiscalYear" ] ) ) );
					GrantFiscalYearDropDownList.SelectedIndex = GrantFiscalYearDropDownList.Items.IndexOf( GrantFiscalYearDropDownList.Items.FindByValue( Convert.ToString( results[ "GrantFiscalYear" ] ) ) );
					FundingSourceTextBox.Text = Convert.ToString( results[ "FundingSource" ] );
					EstimatedCostTextBox.Text = ( DBNull.Value == results["EstimatedCost"] ) ? String.Empty : "$" + Convert.ToDouble( results["EstimatedCost"] ).ToString();
					OrganizationDropDownList.Text = (string) results[ "Organization" ];
					SubProgramDropDownList.Text = (string) results[ "SubProgram" ];
					CostCenterCodeTextBox.Text = (string) results[ "CostCenterCode" ];
					NarrativeDescriptionTextBox.Text = (string) results[ "RequestDescription" ];
					JustificationTextBox.Text = (string) results[ "Justification" ];
				}

				// Moves to the second result set, whose rows become RequestItem objects; DBNull
				// type fields are kept as null.
				results.NextResult();
				while( results.Read() )
					_requestItems.Add( new RequestItem( ( DBNull.Value == results[ "RequestItemName" ]) ? null : Convert.ToString( results[ "RequestItemName" ] ),
						( DBNull.Value == results[ "EquipmentType" ] ) ? null : Convert.ToString( results[ "EquipmentType" ] ),
						( DBNull.Value == results[ "CategoryType" ] ) ? null : Convert.ToString( results[ "CategoryType" ] ),
						( DBNull.Value == results[ "SubCategoryType" ] ) ? null : Convert.ToString( results[ "SubCategoryType" ] ),
						Convert.ToInt32( results[ "Quantity" ] ) ) );

				// Third result set: each row names one request type whose check box is ticked, and
				// an unknown name throws from GetCheckBoxForRequestType.
				results.NextResult();
				while( results.Read() )
					GetCheckBoxForRequestType( (string) results[ "RequestType" ] ).Checked = true;
			}
			finally
			{
				// Closes the reader even when a cast or lookup throws. Closing a reader does not
				// close DatabaseConnection, so later commands can reuse it.
				if( results != null )
					results.Close();
			}
		}

		// Whether the user is the stored request's requester or contact (and, if asked, it is not submitted)
		private bool IsRequestOfUser( bool mustBeUnsubmitted )
		{
			// Runs the full GetRequest procedure but reads only the first row of the first result
			// set, so a missing request gives false. IDs are compared as strings, so a stored ID
			// must format the same way as UserID.
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.GetRequest";
			command.Parameters.Add( "@RequestID", SqlDbType.Int ).Value = Convert.ToInt32( RequestIDHiddenValue.Value );

			if( DatabaseConnection.State == ConnectionState.Closed )
				DatabaseConnection.Open();

			SqlDataReader results = command.ExecuteReader();
			try
			{
				return results.Read() && ( Convert.ToString( results[ "RequesterID" ] ) == LanraZoUser.UserID.ToString() || Convert.ToString( results[ "ContactID" ] ) == LanraZoUser.UserID.ToString() )
					&& ( !mustBeUnsubmitted || DBNull.Value == results[ "SubmitDate" ] );
			}
			finally
			{
				// The finally block closes the reader before the computed result is handed back.
				results.Close();
			}
		}

		/// <summary>
		/// Picks the contact for a new request. Users who do not make themselves contact, school
		/// admins included, get the single member of the school contact group if they are a school
		/// user or school admin, or of the general contact group otherwise. ContactIDHiddenValue
		/// must end up set, because OnLoad parses it right after.
		/// </summary>
		private void SetDefaultContactPerson()
		{
			int contactRoleID;
			WebServices.GetUserInformation.User userInformation;

			// If the user is a contact but not an admin use himself as the contact
			if( _isContact && !_isAdmin )
			{
				ContactIDHiddenValue.Value = LanraZoUser.UserID.ToString();
				ContactTextBox.Text = LanraZoUser.FirstName + " " + LanraZoUser.LastName;
			}
			else
			{
				// Get the person from the appropriate group
				if( LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestSchoolUser") ) || LanraZoUser.IsInGroup( LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestSchoolAdmin" ) ) )
					contactRoleID = LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestSchoolContact" );
				else
					contactRoleID = LanraZoSiteConfig.GetGroupID( "DRSMISRequest", "DRSMISRequestContact" );

				// Expects the chosen group to have one member, whose ID, name and user name fill
				// the contact fields.
				userInformation = LanraZoUser.GetUserInformationFromSingleMemberGroup( contactRoleID, DatabaseConnection );
		
				ContactIDHiddenValue.Value = userInformation.UserID.ToString();
				ContactTextBox.Text = userInformation.FirstName + " " + userInformation.LastName;
				ContactUserNameTextBox.Text = userInformation.UserName;
			}
		}

		// This is used when adding or editing a request on a postback
		private void GetRequestItemsFromFormCollection()
		{
			// Rebuilds _requestItems from posted keys of the form ItemN, reading EquipmentTypeN,
			// CategoryTypeN, SubCategoryTypeN and QuantityN with the same suffix N. Rows whose
			// name is blank after trimming are skipped.
			string itemID;
			string requestItemName;
			string equipmentType;
			string categoryType;
			string subCategoryType;
			int quantity;
			RequestItem requestItem;
			bool itemAlreadyAdded;

			foreach( string itemName in Request.Form.AllKeys )
			{
				if( itemName.StartsWith( "Item" ) && Request.Form[ itemName ].Trim() != String.Empty )
				{
					// For the key "Item3" the suffix is "3", so the quantity is read from
					// "Quantity3".
					itemID = itemName.Substring( "Item".Length );
					
					requestItemName = Request.Form[ itemName ].Trim();
					// The name is HTML-encoded here. This also escapes the characters that would
					// otherwise break the requestitemname attribute that GetRequestItemXML writes
					// without escaping.
					requestItemName = Server.HtmlEncode( requestItemName );
					equipmentType = Request.Form[ "EquipmentType" + itemID ];
					categoryType = Request.Form[ "CategoryType" + itemID ];
					subCategoryType = Request.Form[ "SubCategoryType" + itemID ];
					
					// Empty or non-integer text gives 1 and a negative number is made positive, so
					// "-2" becomes 2; a quantity of zero drops the row.
					if( Request.Form[ "Quantity" + itemID ] == String.Empty )
						quantity = 1;
					else
						quantity = Utility.IsInt( Request.Form[ "Quantity" + itemID ] ) ? Math.Abs( Convert.ToInt32( Request.Form[ "Quantity" + itemID ] ) ) : 1;

					if( quantity == 0 )
						continue;

					requestItem = new RequestItem( requestItemName, equipmentType, categoryType, subCategoryType, quantity );
					
					itemAlreadyAdded = false;
					// Rows that are equal under RequestItem.Equals are merged by adding their
					// quantities, so the same item posted with 2 and 3 leaves one item of 5.
					foreach( RequestItem existingRequestItem in _requestItems )
					{
						if( existingRequestItem.Equals( requestItem ) )
						{
							existingRequestItem.Quantity += requestItem.Quantity;
							itemAlreadyAdded = true;
							break;
						}
					}
					
					if( !itemAlreadyAdded )
						_requestItems.Add( requestItem );
				}
			}
		}

		/// <summary>
		/// Pads the item table to nine rows. With four bound items it binds an array of five nulls,
		/// and each null produces one empty row.
		/// </summary>
		private void InitializeBlankItemRepeater()
		{
			BlankItemRepeater.DataSource = new string[ 9 - RequestItemRepeater.Items.Count ];
			BlankItemRepeater.DataBind();
		}
		
		/// <summary>
		/// Called from OnLoad and again from the submit and save handlers. It locks only the main
		/// section and leaves the status fields to MakeRequestStatusReadOnly, so clerical users
		/// keep editing them.
		/// </summary>
		private void MakeRequestReadOnly()
		{
			ReadOnly = true;

			// Hide buttons that start with "Save" and the submit button
			SaveButton.Visible = false;
			SubmitButton.Visible = false;

			// Make all textboxes readonly and add readonly to their css classes
			foreach( TextBox box in new TextBox[] { RequesterTextBox, RequesterUserNameTextBox, RequesterOrgUnitTextBox, RequesterStreetAddressTextBox, RequesterCityTextBox, RequesterZipCodeTextBox, RequesterPhoneTextBox,
													ContactTextBox, ContactUserNameTextBox, ContactOrgUnitTextBox, ContactStreetAddressTextBox, ContactCityTextBox, ContactZipCodeTextBox, ContactPhoneTextBox,
													RecipientTextBox, RecipientOrgUnitTextBox, RecipientStreetAddressTextBox, RecipientCityTextBox, RecipientZipCodeTextBox, RecipientPhoneTextBox, RecipientUserNameTextBox,
													RecipientLocationCodeTextBox, CPUTagTextBox, ProjectProgramTextBox, EstimatedCostTextBox, FundingSourceTextBox, CostCenterCodeTextBox, NarrativeDescriptionTextBox,
													JustificationTextBox } )
			{
				box.ReadOnly = true;
				// Appends to the CSS class rather than replacing it, so "wide" becomes "wide
				// readonly" and an empty class becomes just "readonly".
				box.CssClass = box.CssClass.Length == 0 ? "readonly" : box.CssClass + " readonly";
			}

			// Disable all combo boxes and check boxes
			foreach( ReadOnlyDropDownList dropDowns in new ReadOnlyDropDownList[] { RecipientBureauDropDownList, OrganizationDropDownList, SubProgramDropDownList, CARSAppropriationCodeDropDownList, StateFiscalYearDropDownList, GrantFiscalYearDropDownList } )
				dropDowns.ReadOnly = true;
			foreach( ReadOnlyCheckBox box in _checkBoxes )
				box.ReadOnly = true;

			// Remove the Lookup Place holders
			foreach( PlaceHolder holder in new PlaceHolder[] { LookupRequesterPlaceHolder, LookupContactPlaceHolder, LookupRecipientPlaceHolder, LookupLocationCodePlaceHolder, LookupCostCenterCodePlaceHolder } )
				holder.Visible = false;
		}

		/// <summary>
		/// Locks the status section for users who are neither clerical nor contacts and hides both
		/// status buttons and MasterSaveButton.
		/// </summary>
		private void MakeRequestStatusReadOnly()
		{
			DirectorApprovalDropDownList.ReadOnly = true;
			
			foreach( TextBox box in new TextBox[] { DirectorApprovalDateTextBox, MISConfirmationDateTextBox, MISTaskNumberTextBox, MISEstimatedCompletionDateTextBox, 
													  MISCompletionDateTextBox, BOANumberTextBox, ActualCostTextBox, RequestStatusCommentsTextBox } )
			{
				box.ReadOnly = true;
				box.CssClass = box.CssClass.Length == 0 ? "readonly" : box.CssClass + " readonly";
			}
			
			RequestStatusSaveButton.Visible = false;
			RequestStatusDoneButton.Visible = false;
			
			MasterSaveButton.Visible = false;
		}

		protected string Header
		{
			get
			{
				return _header;
			}
			
			set
			{
				_header = value;
			}
		}
		
		protected bool ReadOnly
		{
			get
			{
				return _readonly;
			}

			set
			{
				_readonly = value;
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Runs after OnLoad, so _requestItems already holds the posted items. It saves without
		/// submitting, then refreshes the header, since a first save creates the ID, and fills the
		/// entry date locally because the page does not reload it.
		/// </summary>
		private void SaveButton_Click( object sender, EventArgs e )
		{
			SaveRequest( false );
			SetHeaderText();
			
			if( ShouldRequestBeReadOnly() )
				MakeRequestReadOnly();
			
			if( EntryDateTextBox.Text == String.Empty )
				EntryDateTextBox.Text = DateTime.Now.ToShortDateString();

			SetButtonVisibility();

			SetRequestStatus();
		}

		/// <summary>
		/// Saves with the submitted flag, then sets the hidden submit date before the read-only,
		/// button and status checks, which all read it. In any other order the page would still
		/// render as unsubmitted.
		/// </summary>
		private void SubmitButton_Click( object sender, EventArgs e )
		{
			SaveRequest( true );
			SetHeaderText();
			SubmitDateHiddenValue.Value = DateTime.Now.ToShortDateString();

			if( ShouldRequestBeReadOnly() )
				MakeRequestReadOnly();
			
			// Binds the items again after the state change above, because OnLoad bound them while
			// the request was still editable.
			RequestItemRepeater.DataSource = _requestItems;
			RequestItemRepeater.DataBind();
			InitializeBlankItemRepeater();
			
			if( EntryDateTextBox.Text == String.Empty )
				EntryDateTextBox.Text = DateTime.Now.ToShortDateString();
			
			if( SubmitDateTextBox.Text == String.Empty )
				SubmitDateTextBox.Text = DateTime.Now.ToShortDateString();

			// Applies to this response only; OnLoad resets it on the next request.
			ShouldPrintRequestHiddenValue.Value = "true";
		
			SetButtonVisibility();
			SetRequestStatus();
			// Shows the status section now that a submit date exists.
			RequestStatusPlaceHolder.Visible = ShouldShowRequestStatusPlaceHolder();
		}

		/// <summary>
		/// UnSubmitRequest already refreshes the buttons and status, but it does so before the
		/// submit date is cleared. They therefore run again here once the hidden and shown dates
		/// are empty.
		/// </summary>
		private void UnSubmitButton_Click( object sender, EventArgs e )
		{
			UnSubmitRequest();

			SubmitDateHiddenValue.Value = String.Empty;
			SubmitDateTextBox.Text = String.Empty;

			SetButtonVisibility();
			SetRequestStatus();
			RequestStatusPlaceHolder.Visible = ShouldShowRequestStatusPlaceHolder();
		}

		/// <summary>
		/// Calls the UnSubmitRequest procedure for the current ID. The hidden input must hold an
		/// integer, or Convert.ToInt32 throws.
		/// </summary>
		private void UnSubmitRequest()
		{
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.UnSubmitRequest";
				
			command.Parameters.Clear();
			command.Parameters.Add( "@RequestID", SqlDbType.Int ).Value = Convert.ToInt32( RequestIDHiddenValue.Value );
				
			if( DatabaseConnection.State == ConnectionState.Closed )
				DatabaseConnection.Open();
				
			command.ExecuteNonQuery();

			SetButtonVisibility();
			SetRequestStatus();
		}
		
		/// <summary>
		/// Sends every header, detail, item and check-box value to the SaveRequest procedure in one
		/// call, passing wasRequestSubmitted as a bit. Empty hidden IDs become SQL NULL, as does a
		/// non-integer request ID, which is how a new request is sent.
		/// </summary>
		private void SaveRequest( bool wasRequestSubmitted )
		{
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.SaveRequest";
				
			command.Parameters.Clear();
			// The procedure returns the request's ID in this input-output parameter. After the
			// call it is copied into RequestIDHiddenValue so later actions address the same row.
			SqlParameter param = command.Parameters.Add( "@RequestID", SqlDbType.Int );
			param.Direction = ParameterDirection.InputOutput;
			param.Value = Utility.IsInt( RequestIDHiddenValue.Value ) ? Convert.ToInt32( RequestIDHiddenValue.Value ) : (object) DBNull.Value;
			command.Parameters.Add( "@RequesterID", SqlDbType.Int ).Value = RequesterIDHiddenValue.Value == String.Empty ? DBNull.Value : (object) Convert.ToInt32( RequesterIDHiddenValue.Value );
			command.Parameters.Add( "@RequesterDivisionID", SqlDbType.Int ).Value = RequesterDivisionIDHiddenValue.Value == String.Empty ? DBNull.Value : (object) Convert.ToInt32( RequesterDivisionIDHiddenValue.Value );
			command.Parameters.Add( "@RequesterSectionID", SqlDbType.Int ).Value = RequesterOrgUnitIDHiddenValue.Value == String.Empty ? DBNull.Value : (object) Convert.ToInt32( RequesterOrgUnitIDHiddenValue.Value );
			command.Parameters.Add( "@RequesterLocationID", SqlDbType.Int ).Value = RequesterLocationIDHiddenValue.Value == String.Empty ? DBNull.Value : (object) Convert.ToInt32( RequesterLocationIDHiddenValue.Value );
			command.Parameters.Add( "@RequesterUserName", SqlDbType.VarChar, 50 ).Value = RequesterUserNameTextBox.Text.Trim();
			command.Parameters.Add( "@RequesterName", SqlDbType.VarChar, 50 ).Value = RequesterTextBox.Text.Trim();
			command.Parameters.Add( "@RequesterDivision", SqlDbType.VarChar, 50 ).Value = RequesterDivisionHiddenValue.Value.Trim();
			command.Parameters.Add( "@RequesterSection", SqlDbType.VarChar, 50 ).Value = RequesterOrgUnitTextBox.Text.Trim();
			command.Parameters.Add( "@RequesterLocation", SqlDbType.VarChar, 50 ).Value = RequesterLocationHiddenValue.Value.Trim();
			command.Parameters.Add( "@RequesterAddress", SqlDbType.VarChar, 50 ).Value = RequesterStreetAddressTextBox.Text.Trim();
			command.Parameters.Add( "@RequesterCity", SqlDbType.VarChar, 50 ).Value = RequesterCityTextBox.Text.Trim();
			command.Parameters.Add( "@RequesterZipCode", SqlDbType.VarChar, 10 ).Value = RequesterZipCodeTextBox.Text.Trim();
			// Keeps digits only, so "(123) 456-7890" is stored as "1234567890", which fits the
			// 10-character parameter.
			command.Parameters.Add( "@RequesterPhone", SqlDbType.VarChar, 10 ).Value = Regex.Replace( RequesterPhoneTextBox.Text, @"\D", String.Empty, RegexOptions.Compiled ); 
			command.Parameters.Add( "@ContactID", SqlDbType.Int ).Value = ContactIDHiddenValue.Value == String.Empty ? DBNull.Value : (object) Convert.ToInt32( ContactIDHiddenValue.Value );
			command.Parameters.Add( "@ContactDivisionID", SqlDbType.Int ).Value = ContactDivisionIDHiddenValue.Value == String.Empty ? DBNull.Value : (object) Convert.ToInt32( ContactDivisionIDHiddenValue.Value );
			command.Parameters.Add( "@ContactSectionID", SqlDbType.Int ).Value = ContactOrgUnitIDHiddenValue.Value == String.Empty ? DBNull.Value : (object) Convert.ToInt32( ContactOrgUnitIDHiddenValue.Value );
			command.Parameters.Add( "@ContactLocationID", SqlDbType.Int ).Value = ContactLocationIDHiddenValue.Value == String.Empty ? DBNull.Value : (object) Convert.ToInt32( ContactLocationIDHiddenValue.Value );
			command.Parameters.Add( "@ContactUserName", SqlDbType.VarChar, 50 ).Value = ContactUserNameTextBox.Text.Trim();
			command.Parameters.Add( "@ContactName", SqlDbType.VarChar, 50 ).Value = ContactTextBox.Text.Trim();
			command.Parameters.Add( "@ContactDivision", SqlDbType.VarChar, 50 ).Value = ContactDivisionHiddenValue.Value.Trim();
			command.Parameters.Add( "@ContactSection", SqlDbType.VarChar, 50 ).Value = ContactOrgUnitTextBox.Text.Trim();
			command.Parameters.Add( "@ContactLocation", SqlDbType.VarChar, 50 ).Value = ContactLocationHiddenValue.Value.Trim();
			command.Parameters.Add( "@ContactAddress", SqlDbType.VarChar, 50 ).Value = ContactStreetAddressTextBox.Text.Trim();
			command.Parameters.Add( "@ContactCity", SqlDbType.VarChar, 50 ).Value = ContactCityTextBox.Text.Trim();
			command.Parameters.Add( "@ContactZipCode", SqlDbType.VarChar, 10 ).Value = ContactZipCodeTextBox.Text.Trim();
			command.Parameters.Add( "@ContactPhone", SqlDbType.VarChar, 10 ).Value = Regex.Replace( ContactPhoneTextBox.Text, @"\D", String.Empty, RegexOptions.Compiled );
			command.Parameters.Add( "@RecipientID", SqlDbType.Int ).Value = RecipientIDHiddenValue.Value == String.Empty ? DBNull.Value : (object) Convert.ToInt32( RecipientIDHiddenValue.Value );
			command.Parameters.Add( "@RecipientDivisionID", SqlDbType.Int ).Value = RecipientDivisionIDHiddenValue.Value == String.Empty ? DBNull.Value : (object) Convert.ToInt32( RecipientDivisionIDHiddenValue.Value );
			command.Parameters.Add( "@RecipientSectionID", SqlDbType.Int ).Value = RecipientOrgUnitIDHiddenValue.Value == String.Empty ? DBNull.Value : (object) Convert.ToInt32( RecipientOrgUnitIDHiddenValue.Value );
			command.Parameters.Add( "@RecipientLocationID", SqlDbType.Int ).Value = RecipientLocationIDHiddenValue.Value == String.Empty ? DBNull.Value : (object) Convert.ToInt32( RecipientLocationIDHiddenValue.Value );
			command.Parameters.Add( "@RecipientName", SqlDbType.VarChar, 50 ).Value = RecipientTextBox.Text.Trim();
			command.Parameters.Add( "@RecipientDivision", SqlDbType.VarChar, 50 ).Value = RecipientDivisionHiddenValue.Value.Trim();
			command.Parameters.Add( "@RecipientBureau", SqlDbType.VarChar, 50 ).Value = RecipientBureauDropDownList.SelectedItem.Value;
			command.Parameters.Add( "@RecipientSection", SqlDbType.VarChar, 50 ).Value = RecipientOrgUnitTextBox.Text.Trim();
			command.Parameters.Add( "@RecipientLocation", SqlDbType.VarChar, 50 ).Value = RecipientLocationHiddenValue.Value.Trim();
			command.Parameters.Add( "@RecipientAddress", SqlDbType.VarChar, 50 ).Value = RecipientStreetAddressTextBox.Text.Trim();
			command.Parameters.Add( "@RecipientCity", SqlDbType.VarChar, 50 ).Value = RecipientCityTextBox.Text.Trim();
			command.Parameters.Add( "@RecipientZipCode", SqlDbType.VarChar, 10 ).Value = RecipientZipCodeTextBox.Text.Trim();
			command.Parameters.Add( "@RecipientPhone", SqlDbType.VarChar, 10 ).Value = Regex.Replace( RecipientPhoneTextBox.Text, @"\D", String.Empty, RegexOptions.Compiled );
			command.Parameters.Add( "@RecipientUserName", SqlDbType.VarChar, 50 ).Value = RecipientUserNameTextBox.Text.Trim();
			command.Parameters.Add( "@LocationCode", SqlDbType.VarChar, 15 ).Value = RecipientLocationCodeTextBox.Text;
			command.Parameters.Add( "@CPUTag", SqlDbType.VarChar, 50 ).Value = CPUTagTextBox.Text.Trim();
			command.Parameters.Add( "@ProjectProgram", SqlDbType.VarChar, 50 ).Value = ProjectProgramTextBox.Text.Trim();
			// Strips "$" and stores the absolute value, so "$-40" is saved as 40. Text that
			// Utility.IsDouble rejects is saved as NULL.
			command.Parameters.Add( "@EstimatedCost", SqlDbType.Money ).Value = Utility.IsDouble( EstimatedCostTextBox.Text.Replace( "$", String.Empty ) ) ? Math.Abs( Convert.ToDouble( EstimatedCostTextBox.Text.Replace( "$", String.Empty ) ) ) : (object) DBNull.Value;
			command.Parameters.Add( "@Organization", SqlDbType.VarChar, 50 ).Value = OrganizationDropDownList.Text.Trim();
			command.Parameters.Add( "@SubProgram", SqlDbType.VarChar, 50 ).Value = SubProgramDropDownList.Text.Trim();
			command.Parameters.Add( "@CARSAppropriationCode", SqlDbType.VarChar, 30 ).Value = CARSAppropriationCodeDropDownList.Text;
			command.Parameters.Add( "@StateFiscalYear", SqlDbType.VarChar, 4 ).Value = StateFiscalYearDropDownList.SelectedItem.Value;
			command.Parameters.Add( "@GrantFiscalYear", SqlDbType.VarChar, 4 ).Value = GrantFiscalYearDropDownList.SelectedItem.Value;
			command.Parameters.Add( "@FundingSource", SqlDbType.VarChar, 20 ).Value = FundingSourceTextBox.Text.Trim();
			command.Parameters.Add( "@CostCenterCode", SqlDbType.VarChar, 20 ).Value = CostCenterCodeTextBox.Text;
			command.Parameters.Add( "@RequestDescription", SqlDbType.Text ).Value = NarrativeDescriptionTextBox.Text.Trim();
			command.Parameters.Add( "@Justification", SqlDbType.Text ).Value = JustificationTextBox.Text.Trim();
			// All items go as one XML string built by GetRequestItemXML.
			command.Parameters.Add( "@RequestItemXML", SqlDbType.Text ).Value = GetRequestItemXML();
			command.Parameters.Add( "@VoiceLine", SqlDbType.Bit ).Value = VoiceLineCheckBox.Checked;
			command.Parameters.Add( "@PhoneJack", SqlDbType.Bit ).Value = PhoneJackCheckBox.Checked;
			command.Parameters.Add( "@PhoneSet", SqlDbType.Bit ).Value = PhoneSetCheckBox.Checked;
			command.Parameters.Add( "@VoiceMail", SqlDbType.Bit ).Value = VoiceMailCheckBox.Checked;
			command.Parameters.Add( "@FaxLine", SqlDbType.Bit ).Value = FaxLineCheckBox.Checked;
			command.Parameters.Add( "@LanJack", SqlDbType.Bit ).Value = LanJackCheckBox.Checked;
			command.Parameters.Add( "@TelecomRemoval", SqlDbType.Bit ).Value = TelecomRemovalCheckBox.Checked;
			command.Parameters.Add( "@TelecomRelocation", SqlDbType.Bit ).Value = TelecomRelocationCheckBox.Checked;
			command.Parameters.Add( "@Pager", SqlDbType.Bit ).Value = PagerCheckBox.Checked;
			command.Parameters.Add( "@CellPhone", SqlDbType.Bit ).Value = CellPhoneCheckBox.Checked;
			command.Parameters.Add( "@CreditCard", SqlDbType.Bit ).Value = CreditCardCheckBox.Checked;
			command.Parameters.Add( "@TelecomOther", SqlDbType.Bit ).Value = TelecomOtherCheckBox.Checked;
			command.Parameters.Add( "@Hardware", SqlDbType.Bit ).Value = HardwareCheckBox.Checked;
			command.Parameters.Add( "@Software", SqlDbType.Bit ).Value = SoftwareCheckBox.Checked;
			command.Parameters.Add( "@Installation", SqlDbType.Bit ).Value = InstallationCheckBox.Checked;
			command.Parameters.Add( "@DataProcessingRelocation", SqlDbType.Bit ).Value = DataProcessingRelocationCheckBox.Checked;
			command.Parameters.Add( "@DataProcessingRemoval", SqlDbType.Bit ).Value = DataProcessingRemovalCheckBox.Checked;
			command.Parameters.Add( "@RLN", SqlDbType.Bit ).Value = RLNCheckBox.Checked;
			command.Parameters.Add( "@Internet", SqlDbType.Bit ).Value = InternetCheckBox.Checked;
			command.Parameters.Add( "@DataProcessingOther", SqlDbType.Bit ).Value = DataProcessingOtherCheckBox.Checked;
			command.Parameters.Add( "@WasRequestSubmitted", SqlDbType.Bit ).Value = wasRequestSubmitted;
				
			if( DatabaseConnection.State == ConnectionState.Closed )
				DatabaseConnection.Open();
				
			command.ExecuteNonQuery();
			RequestIDHiddenValue.Value = Convert.ToString( param.Value );
		}
		
		/// <summary>
		/// Builds a root element holding one item element per request item. Typed items write their
		/// three types, escaped with SecurityElement.Escape, and the quantity. Items whose
		/// equipment type is the empty string write their name instead, which was HTML-encoded when
		/// read from the form. SaveRequest runs only inside click handlers, which fire on
		/// postbacks, so the items here always come from GetRequestItemsFromFormCollection.
		/// </summary>
		private string GetRequestItemXML()
		{
			StringBuilder itemXML = new StringBuilder();

			itemXML.Append( "<root>" );
			foreach( RequestItem item in _requestItems )
			{
				if( item.EquipmentType != String.Empty )
					itemXML.Append( "<item equipmenttype=\"" + System.Security.SecurityElement.Escape( item.EquipmentType ) + "\" categorytype=\"" + System.Security.SecurityElement.Escape( item.CategoryType ) + "\" subcategorytype=\"" + System.Security.SecurityElement.Escape( item.SubCategoryType ) + "\" quantity=\"" + item.Quantity + "\" />" );
				else
					itemXML.Append( "<item requestitemname=\"" + item.RequestItemName + "\" quantity=\"" + item.Quantity + "\" />" );
			}
			itemXML.Append( "</root>" );
			
			return itemXML.ToString();
		}

		/// <summary>
		/// Maps a request-type label from the database to its check box. Labels must match exactly,
		/// including case and spacing, and any other label throws ApplicationException.
		/// </summary>
		private ReadOnlyCheckBox GetCheckBoxForRequestType( string requestType )
		{
			if( requestType == "Voice Line" )
				return VoiceLineCheckBox;
			else if( requestType == "Phone Jack" )
				return PhoneJackCheckBox;
			else if( requestType == "Phone Set" )
				return PhoneSetCheckBox;
			else if( requestType == "Voice Mail" )
				return VoiceMailCheckBox;
			else if( requestType == "Fax Line" )
				return FaxLineCheckBox;
			else if( requestType == "LAN Jack" )
				return LanJackCheckBox;
			else if( requestType == "Telecom Removal" )
				return TelecomRemovalCheckBox;
			else if( requestType == "Telecom Relocation" )
				return TelecomRelocationCheckBox;
			else if( requestType == "Pager" )
				return PagerCheckBox;
			else if( requestType == "Cell Phone" )
				return CellPhoneCheckBox;
			else if( requestType == "Credit Card" )
				return CreditCardCheckBox;
			else if( requestType == "Telecom Other" )
				return TelecomOtherCheckBox;
			else if( requestType == "Hardware" )
				return HardwareCheckBox;
			else if( requestType == "Software" )
				return SoftwareCheckBox;
			else if( requestType == "Installation" )
				return InstallationCheckBox;
			else if( requestType == "Data Processing Relocation" )
				return DataProcessingRelocationCheckBox;
			else if( requestType == "Data Processing Removal" )
				return DataProcessingRemovalCheckBox;
			else if( requestType == "RLN" )
				return RLNCheckBox;
			else if( requestType == "Internet" )
				return InternetCheckBox;
			else if( requestType == "Data Processing Other" )
				return DataProcessingOtherCheckBox;
			else
				throw new ApplicationException( "Unable to find the correct checkbox for request type " + requestType );
		}
		
		/// <summary>
		/// Repeats the permission check on the server, independent of button visibility. Contacts
		/// may delete any request and other users only their own unsubmitted one; anyone else
		/// returns without a change. The shown submit date is passed along, or NULL when
		/// Utility.IsSqlDate rejects it, and the user is then sent to the search page.
		/// </summary>
		private void DeleteButton_Click( object sender, EventArgs e )
		{
			if( !_isContact && !IsRequestOfUser( true ) )
				return;

			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.DeleteRequest";
				
			command.Parameters.Clear();
			command.Parameters.Add( "@RequestID", SqlDbType.Int ).Value = Convert.ToInt32( RequestIDHiddenValue.Value );
			command.Parameters.Add( "@SubmittedDate", SqlDbType.DateTime ).Value = Utility.IsSqlDate( SubmitDateTextBox.Text ) ? Convert.ToDateTime( SubmitDateTextBox.Text ) : (object) DBNull.Value;
				
			if( DatabaseConnection.State == ConnectionState.Closed )
				DatabaseConnection.Open();
				
			command.ExecuteNonQuery();

			RedirectToHomePage();
		}
		
		/// <summary>
		/// Saves the current edits as submitted before recording approval. Only contacts reach
		/// UpdateApprovalDate; other users still save and get the print flag.
		/// </summary>
		private void ApproveButton_Click( object sender, EventArgs e )
		{
			SaveRequest( true );

			if( _isContact )
			{
				UpdateApprovalDate();
				
				// If the date was blank the date was set in the stored proc
				if( ApprovalDateTextBox.Text == String.Empty )
					ApprovalDateTextBox.Text = DateTime.Now.ToShortDateString();
			}

			ShouldPrintRequestHiddenValue.Value = "true";

			SetButtonVisibility();
			SetRequestStatus();
			RequestStatusPlaceHolder.Visible = ShouldShowRequestStatusPlaceHolder();
		}

		/// <summary>
		/// Asks the procedure to stamp the approval date for the current ID; ApproveButton_Click
		/// fills in the page's own copy.
		/// </summary>
		private void UpdateApprovalDate()
		{
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.UpdateApprovalDateForRequest";
				
			command.Parameters.Clear();
			command.Parameters.Add( "@RequestID", SqlDbType.Int ).Value = Convert.ToInt32( RequestIDHiddenValue.Value );
								
			if( DatabaseConnection.State == ConnectionState.Closed )
				DatabaseConnection.Open();
				
			command.ExecuteNonQuery();
		}

		/// <summary>
		/// Saves the status section, then calls SaveButton_Click so the main request is saved and
		/// the page refreshed in the same postback. Dates that fail Utility.IsSqlDate become NULL,
		/// and the actual cost loses its "$" and sign the same way the estimated cost does.
		/// </summary>
		private void RequestStatusSaveButton_Click( object sender, EventArgs e )
		{
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = _database + ".dbo.SaveRequestStatusInformation";
				
			command.Parameters.Clear();
			command.Parameters.Add( "@RequestID", SqlDbType.Int ).Value = Convert.ToInt32( RequestIDHiddenValue.Value );
			// Requires a selected item in the director approval list; its value is sent as is.
			command.Parameters.Add( "@DirectorApproval", SqlDbType.VarChar, 30 ).Value = DirectorApprovalDropDownList.SelectedItem.Value;
			command.Parameters.Add( "@DirectorApprovalDate", SqlDbType.DateTime ).Value = Utility.IsSqlDate( DirectorApprovalDateTextBox.Text ) ? Convert.ToDateTime( DirectorApprovalDateTextBox.Text ) : (object) DBNull.Value;
			command.Parameters.Add( "@MISConfirmationDate", SqlDbType.DateTime ).Value = Utility.IsSqlDate( MISConfirmationDateTextBox.Text ) ? Convert.ToDateTime( MISConfirmationDateTextBox.Text ) : (object) DBNull.Value;
			command.Parameters.Add( "@MISTaskNumber", SqlDbType.VarChar, 30 ).Value = MISTaskNumberTextBox.Text.Trim();
			command.Parameters.Add( "@MISEstimatedCompletionDate", SqlDbType.DateTime ).Value = Utility.IsSqlDate( MISEstimatedCompletionDateTextBox.Text ) ? Convert.ToDateTime( MISEstimatedCompletionDateTextBox.Text ) : (object) DBNull.Value;
			command.Parameters.Add( "@MISCompletionDate", SqlDbType.DateTime ).Value = Utility.IsSqlDate( MISCompletionDateTextBox.Text ) ? Convert.ToDateTime( MISCompletionDateTextBox.Text ) : (object) DBNull.Value;
			command.Parameters.Add( "@BOANumber", SqlDbType.VarChar, 30 ).Value = BOANumberTextBox.Text.Trim();
			command.Parameters.Add( "@ActualCost", SqlDbType.Money, 30 ).Value = Utility.IsDouble( ActualCostTextBox.Text.Replace( "$", String.Empty ) ) ? Math.Abs( Convert.ToDouble( ActualCostTextBox.Text.Replace( "$", String.Empty ) ) ) : (object) DBNull.Value;
			command.Parameters.Add( "@RequestStatusComments", SqlDbType.Text ).Value = RequestStatusCommentsTextBox.Text.Trim();
								
			if( DatabaseConnection.State == ConnectionState.Closed )
				DatabaseConnection.Open();
				
			command.ExecuteNonQuery();
			SaveButton_Click( sender, e );
		}
		
		private void DoneButton_Click( object sender, EventArgs e )
		{
			RedirectToHomePage();
		}
				
		private void RequestStatusDoneButton_Click( object sender, EventArgs e )
		{
			RedirectToHomePage();
		}

		/// <summary>
		/// Every exit leads to the SearchRequests page, and Response.Redirect ends the current
		/// request.
		/// </summary>
		private void RedirectToHomePage()
		{
			Response.Redirect( this.LanraZoPage.GetUrl( "DRSMISRequest", "SearchRequests", false ) );
		}

		/// <summary>
		/// Chooses one label from the dates, checked in this order: deleted, unsubmitted,
		/// submitted, reviewed, approved, confirmed, completed, and every combination lands on one
		/// branch. For example, a request with submit, approval, director approval and confirmation
		/// dates but no completion date is Confirmed. Adding a completion date makes it Completed,
		/// even without a confirmation date.
		/// </summary>
		private void SetRequestStatus()
		{
			if( DeletedDateTextBox.Text != String.Empty )
			{
				RequestStatusTextBox.Text = "Deleted";
				// This is the only place that shows the holder. SetButtonVisibility reads it to
				// hide the editing buttons, so this method must run first.
				DeletedStatusHolder.Visible = true;
			}
			else if( SubmitDateHiddenValue.Value == String.Empty )
				RequestStatusTextBox.Text = "Unsubmitted";
			else if( SubmitDateHiddenValue.Value != String.Empty && ApprovalDateTextBox.Text == String.Empty )
				RequestStatusTextBox.Text = "Submitted";
			else if( ApprovalDateTextBox.Text != String.Empty && DirectorApprovalDateTextBox.Text == String.Empty )
				RequestStatusTextBox.Text = "Reviewed";
			else if( DirectorApprovalDateTextBox.Text != String.Empty && MISConfirmationDateTextBox.Text == String.Empty && MISCompletionDateTextBox.Text == String.Empty )
				RequestStatusTextBox.Text = "Approved";
			else if( MISConfirmationDateTextBox.Text != String.Empty && MISCompletionDateTextBox.Text == String.Empty)
				RequestStatusTextBox.Text = "Confirmed";
			else if( MISCompletionDateTextBox.Text != String.Empty )
				RequestStatusTextBox.Text = "Completed";
		}

		/// <summary>
		/// Saves both sections through the same chain as the status save button, ending in
		/// SaveButton_Click.
		/// </summary>
		private void MasterSaveButton_Click( object sender, EventArgs e )
		{
			RequestStatusSaveButton_Click( sender, e );
		}
		
		#endregion
	}
}
