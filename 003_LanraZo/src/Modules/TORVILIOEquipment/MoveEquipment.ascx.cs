/*
 * Records a move of equipment from one location to another. On the first request it fills the form
 * either from a saved transaction (TransactionID in the query string) or from one piece of
 * equipment (EquipmentID). On postback it rebuilds the list of items to move from posted fields
 * that share a numeric suffix. Save turns that list into an XML string and sends it, with the form
 * fields, to a stored procedure, then keeps the returned transaction ID in a hidden field for
 * later postbacks. A non-empty print date in a hidden field makes the form read-only.
 */
using System;
using System.Configuration;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using LanraZo;
using LanraZo.WebServices.GetUserInformation;

namespace LanraZo.Modules.TORVILIOEquipment
{
	public class MoveEquipment : LanraZoBaseUserControl
	{
		#region Class TransactionItem

		/// <summary>
		/// One row of the move: the equipment, the user it is assigned to and a room. Its values
		/// are fixed at construction. Equality compares only EquipmentID, so GetTransactionItems
		/// can use Contains on the ArrayList to drop a second row for the same equipment.
		/// </summary>
		private class TransactionItem
		{
			public TransactionItem( int equipmentID, string manufacturer, string model, string tagNumber, string assigneeUserID, string assigneeUserName, string assigneeName, string roomNumber )
			{
				_equipmentID			= equipmentID;
				_manufacturer			= manufacturer;
				_model					= model;
				_tagNumber				= tagNumber;
				_assigneeUserID			= assigneeUserID;
				_assigneeUserName		= assigneeUserName;
				_assigneeName			= assigneeName;
				_roomNumber				= roomNumber;
			}

			public int						EquipmentID				{ get { return _equipmentID; } }
			public string					Manufacturer			{ get { return _manufacturer; } }
			public string					Model					{ get { return _model; } }
			public string					TagNumber				{ get { return _tagNumber; } }
			/// <summary>
			/// Manufacturer "M", Model "T500" and tag "A17" give "M T500 (A17)".
			/// LoadTransactionInformation turns an empty tag into "no tag", so it reads "(no tag)"
			/// instead of "()".
			/// </summary>
			public string					EquipmentDescription	{ get { return Manufacturer + " " + Model + " (" + TagNumber + ")"; } }
			public string					AssigneeUserID			{ get { return _assigneeUserID; } }
			public string					AssigneeUserName		{ get { return _assigneeUserName; } }
			public string					AssigneeName			{ get { return _assigneeName; } }
			public string					RoomNumber				{ get { return _roomNumber; } }

			/// <summary>
			/// Rows with the same EquipmentID but different assignees or rooms count as equal.
			/// Whichever is added first stays in the list.
			/// </summary>
			public override bool Equals( object obj )
			{
				TransactionItem transactionItem = obj as TransactionItem;
				return transactionItem != null && transactionItem.EquipmentID == EquipmentID;
			}

			/// <summary>
			/// Returns the reference-based hash from object. ArrayList.Contains relies on Equals
			/// alone, so the duplicate check in GetTransactionItems does not use this value.
			/// </summary>
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			private int		_equipmentID;
			private string	_manufacturer;
			private string	_model;
			private string	_tagNumber;
			private string	_assigneeUserID;
			private string	_assigneeUserName;
			private string	_assigneeName;
			private string	_roomNumber;
		}

		#endregion Class TransactionItem

		#region Global Variables

		protected TextBox					DateTextBox;
		protected TextBox					FromLocationCodeTextBox;
		protected TextBox					FromLocationTextBox;
		protected TextBox					FromLocationAddressTextBox;
		protected TextBox					FromLocationBuildingFloorTextBox;
		protected TextBox					FromLocationCityTextBox;
		protected HtmlInputHidden			FromPropertyControlCoordinatorUserIDHiddenValue;
		protected TextBox					FromPropertyControlCoordinatorNameTextBox;
		protected TextBox					FromPropertyControlCoordinatorPhoneTextBox;
		protected TextBox					FromPropertyControlCoordinatorPagerTextBox;
		protected TextBox					FromPropertyControlCoordinatorCellTextBox;
		protected TextBox					ToLocationCodeTextBox;
		protected TextBox					ToLocationTextBox;
		protected TextBox					ToLocationAddressTextBox;
		protected TextBox					ToLocationBuildingFloorTextBox;
		protected TextBox					ToLocationCityTextBox;
		protected HtmlInputHidden			ToPropertyControlCoordinatorUserIDHiddenValue;
		protected TextBox					ToPropertyControlCoordinatorNameTextBox;
		protected TextBox					ToPropertyControlCoordinatorPhoneTextBox;
		protected TextBox					ToPropertyControlCoordinatorPagerTextBox;
		protected TextBox					ToPropertyControlCoordinatorCellTextBox;
		protected TextBox					CommentsTextBox;
		protected Repeater					EquipmentToMoveRepeater;
		protected Button					AddEquipmentToMoveButton;
		protected HtmlInputHidden			TransactionIDHiddenValue;
		protected HtmlInputHidden			PrintDateHiddenValue;
		protected Button					SaveButton;
		protected Button					PrintButton;
		protected Button					DeleteButton;
		protected Button					CancelButton;
		protected PlaceHolder				UseEquipmentInQueryStringPlaceHolder;
		protected PlaceHolder				DontUseEquipmentInQueryStringPlaceHolder;
		protected PlaceHolder				UnableToDeleteTransactionPlaceHolder;
		protected PlaceHolder				AddEquipmentToMoveTransactionPlaceHolder;
		protected PlaceHolder				FromLocationLookupButtonPlaceHolder;
		protected PlaceHolder				ToLocationLookupButtonPlaceHolder;
		protected TextBox					EnteredByTextBox;

		/// <summary>
		/// Items shown in EquipmentToMoveRepeater and sent by Save. On a first request they are
		/// read from the database. On a postback they are read from the form. The list starts empty
		/// in the constructor, so it never holds rows from an earlier request.
		/// </summary>
		private IList						_transactionItems;
		/// <summary>
		/// Manufacturer, model and tag of the equipment named in the query string. Only
		/// LoadEquipmentInformation writes them, and they stay empty strings otherwise.
		/// </summary>
		private string						_manufacturer;
		private string						_model;
		private string						_tagNumber;
		/// <summary>
		/// Prefixed to every stored procedure name as "&lt;database&gt;.dbo.&lt;procedure&gt;". If
		/// the app setting is absent, the null concatenates as an empty string.
		/// </summary>
		private readonly string				_database			= ConfigurationSettings.AppSettings["TORVILIOEquipmentDatabaseName"];

		#endregion Global Variables

		#region Constructors

		/// <summary>
		/// Starting the strings empty means the protected properties never return null when no
		/// equipment was loaded.
		/// </summary>
		public MoveEquipment()
		{
			_transactionItems	= new ArrayList();
			_model				= string.Empty;
			_manufacturer		= string.Empty;
			_tagNumber			= string.Empty;
		}

		#endregion Constructors

		#region Events

		/// <summary>
		/// Click handlers are attached during Init, which runs on every request before ASP.NET
		/// raises postback events, so the buttons' events reach them. EnteredBy starts as the
		/// current user. LoadTransactionInformation later replaces it with the stored first and
		/// last name for an existing transaction.
		/// </summary>
		protected override void OnInit( EventArgs e )
		{
			base.OnInit( e );
            SaveButton.Click += new EventHandler(SaveButton_Click);
			DeleteButton.Click +=new EventHandler(DeleteButton_Click);
			CancelButton.Click +=new EventHandler(CancelButton_Click);

			EnteredByTextBox.Text	= LanraZoUser.FirstName + " " + LanraZoUser.LastName;
		}

		/// <summary>
		/// Order matters here. Items must be loaded (from the form or the database) before the
		/// read-only check and the repeater binding, and both happen before any click handler runs.
		/// </summary>
		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad(e);

			// Postbacks never read the query string for data. The transaction ID travels in
			// TransactionIDHiddenValue instead, and the print date in PrintDateHiddenValue.
			if( IsPostBack )
                GetTransactionItems();
			else
			{
				// Try to load an existing transaction.
				if( Utility.IsInt( Request.QueryString["TransactionID"] ) )
				{
					// The hidden value lets Save and Delete, on later postbacks, work on this
					// transaction. LoadTransactionInformation itself reads the ID from the query
					// string.
					LoadTransactionInformation();
					TransactionIDHiddenValue.Value = Request.QueryString["TransactionID"];
				}
				else if( Utility.IsInt( Request.QueryString["EquipmentID"] ) )
					LoadEquipmentInformation();
			}

			// If a print date exists, then the transaction has been printed and the form is read only.
			if( PrintDateHiddenValue.Value != string.Empty )
			{
				// Runs after loading, so a print date just read from the database, or posted back
				// in the hidden field, locks the form on the same request.
				SaveButton.Visible					= false;
				DateTextBox.ReadOnly				= true;
				FromLocationTextBox.ReadOnly		= true;
				ToLocationTextBox.ReadOnly			= true;
				CommentsTextBox.ReadOnly			= true;
				FromLocationLookupButtonPlaceHolder.Visible		= false;
				ToLocationLookupButtonPlaceHolder.Visible		= false;
				AddEquipmentToMoveTransactionPlaceHolder.Visible	= false;
			}

			// These two conditions are exact opposites, so exactly one placeholder shows. For
			// example, a first request with ?EquipmentID=5 shows the first one. Any postback, or a
			// first request without EquipmentID, shows the second.
			UseEquipmentInQueryStringPlaceHolder.Visible		= !IsPostBack && Request.QueryString["EquipmentID"] != null;
			DontUseEquipmentInQueryStringPlaceHolder.Visible	= IsPostBack  || Request.QueryString["EquipmentID"] == null;

			// Bind transaction items.
			EquipmentToMoveRepeater.DataSource = _transactionItems;
			// Binding happens in Load, before SaveButton_Click runs. After a save, the repeater
			// shows the list as rebuilt from the posted form, not as re-read from the database.
			EquipmentToMoveRepeater.DataBind();

			// Automatically fill in date if this is a new transaction and date hasn't yet been filled in.
			if( !IsPostBack && DateTextBox.Text == string.Empty )
				DateTextBox.Text = DateTime.Now.ToShortDateString();

			// Do not let the transaction be printed or deleted until it has been created.
			if( TransactionIDHiddenValue.Value == string.Empty )
			{
				// Both buttons stay hidden until a transaction ID exists. SaveButton_Click shows
				// only the Print button. Delete becomes visible on the next request, once the
				// hidden value is non-empty.
				PrintButton.Visible		= false;
				DeleteButton.Visible	= false;
			}
		}

		#endregion Events

		#region Methods

		/// <summary>
		/// Load an equipment's information without actually loading a transaction.
		/// </summary>
		private void LoadEquipmentInformation()
		{
			// Every value comes back through output parameters; no result set is read. OnLoad
			// calls this only after Utility.IsInt accepts the EquipmentID query value, so the
			// Convert.ToInt32 below relies on that check.
			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType									= CommandType.StoredProcedure;
			command.CommandText									= _database + ".dbo.GetEquipmentInformationForTransaction";
			command.Parameters.Clear();

			command.Parameters.Add( "@EquipmentID",						SqlDbType.Int	   ).Value			= Convert.ToInt32( Request.QueryString["EquipmentID"] );
			SqlParameter manufacturerParameter					= command.Parameters.Add( "@Manufacturer",						SqlDbType.VarChar, 50  );
			manufacturerParameter.Direction						= ParameterDirection.Output;
			SqlParameter modelParameter							= command.Parameters.Add( "@Model",								SqlDbType.VarChar, 50  );
			modelParameter.Direction							= ParameterDirection.Output;
			SqlParameter tagNumberParameter						= command.Parameters.Add( "@TagNumber",							SqlDbType.VarChar, 50  );
			tagNumberParameter.Direction						= ParameterDirection.Output;
			SqlParameter fromLocationCodeParameter				= command.Parameters.Add( "@AssigneeLocationCode",				SqlDbType.VarChar, 50  );
			fromLocationCodeParameter.Direction					= ParameterDirection.Output;
			SqlParameter fromLocationParameter					= command.Parameters.Add( "@AssigneeLocation",					SqlDbType.VarChar, 100 );
			fromLocationParameter.Direction						= ParameterDirection.Output;
			SqlParameter fromLocationAddressParameter			= command.Parameters.Add( "@AssigneeLocationStreetAddress",		SqlDbType.VarChar, 50  );
			fromLocationAddressParameter.Direction				= ParameterDirection.Output;
			SqlParameter fromLocationBuildingFloorParameter		= command.Parameters.Add( "@AssigneeLocationBuildingFloor",		SqlDbType.VarChar, 50  );
			fromLocationBuildingFloorParameter.Direction		= ParameterDirection.Output;
			SqlParameter fromLocationCityParameter				= command.Parameters.Add( "@AssigneeLocationCity",				SqlDbType.VarChar, 50  );
			fromLocationCityParameter.Direction					= ParameterDirection.Output;
			SqlParameter pccIDParameter							= command.Parameters.Add( "@PropertyControlCoordinatorID",		SqlDbType.Int		   );
			pccIDParameter.Direction							= ParameterDirection.Output;

			// The shared connection is opened only when closed and is not closed here, so later
			// commands in the request reuse it.
			if( DatabaseConnection.State == ConnectionState.Closed )
				DatabaseConnection.Open();
            command.ExecuteNonQuery();

			// Convert.ToString turns a DBNull output into an empty string, so these three never
			// hold null.
			Manufacturer										= Convert.ToString( manufacturerParameter.Value );
			Model												= Convert.ToString( modelParameter.Value );
			TagNumber											= Convert.ToString( tagNumberParameter.Value );
			FromLocationCodeTextBox.Text						= Convert.IsDBNull( fromLocationCodeParameter.Value ) ? string.Empty : Convert.ToString( fromLocationCodeParameter.Value );
			FromLocationTextBox.Text							= Convert.IsDBNull( fromLocationParameter.Value ) ? string.Empty : Convert.ToString( fromLocationParameter.Value );
			FromLocationAddressTextBox.Text						= Convert.IsDBNull( fromLocationAddressParameter.Value ) ? string.Empty : Convert.ToString( fromLocationAddressParameter.Value );
			FromLocationBuildingFloorTextBox.Text				= Convert.IsDBNull( fromLocationBuildingFloorParameter.Value ) ? string.Empty : Convert.ToString( fromLocationBuildingFloorParameter.Value );
			FromLocationCityTextBox.Text						= Convert.IsDBNull( fromLocationCityParameter.Value ) ? string.Empty : Convert.ToString( fromLocationCityParameter.Value );

			// Disable the location text box if the equipment already has a location.
			if( !Convert.IsDBNull( fromLocationParameter.Value ) )
			{
                // A known current location is treated as the move's origin. The field is locked
                // and its lookup button hidden so the user cannot change it.
                FromLocationTextBox.ReadOnly = true;
                FromLocationLookupButtonPlaceHolder.Visible = false;
			}

			// Populate the PCC.
			if( !Convert.IsDBNull( pccIDParameter.Value ) )
			{
                // The coordinator is stored only as an ID. Name and numbers are fetched from the
                // user information web service and copied into the From coordinator fields.
                WebServices.GetUserInformation.GetUserInformation userInformationService = new LanraZo.WebServices.GetUserInformation.GetUserInformation();
                WebServices.GetUserInformation.User user = userInformationService.GetInformation( Convert.ToInt32( pccIDParameter.Value ) );
                FromPropertyControlCoordinatorUserIDHiddenValue.Value = user.UserID.ToString();
                FromPropertyControlCoordinatorNameTextBox.Text = user.FirstName + " " + user.LastName;

                // Types are compared in lower case, so "Voice" and "VOICE" both match. Each box is
                // filled only while it is empty, so the first number of each type wins. For
                // example, two voice numbers keep the first one. Types other than voice, pager and
                // cell are ignored.
                foreach (PhoneNumber number in user.PhoneNumbers)
                    if (number.PhoneType.ToLower() == "voice")
                        FromPropertyControlCoordinatorPhoneTextBox.Text = FromPropertyControlCoordinatorPhoneTextBox.Text == string.Empty ? Utility.GetPhone(number.Phone) : FromPropertyControlCoordinatorPhoneTextBox.Text;
                    else if (number.PhoneType.ToLower() == "pager")
                        FromPropertyControlCoordinatorPagerTextBox.Text = FromPropertyControlCoordinatorPagerTextBox.Text == string.Empty ? Utility.GetPhone(number.Phone) : FromPropertyControlCoordinatorPagerTextBox.Text;
                    else if (number.PhoneType.ToLower() == "cell")
                        FromPropertyControlCoordinatorCellTextBox.Text = FromPropertyControlCoordinatorCellTextBox.Text == string.Empty ? Utility.GetPhone(number.Phone) : FromPropertyControlCoordinatorCellTextBox.Text;
			}
		}

		/// <summary>
		/// Reads two result sets from one call: the transaction header, then one row per item. The
		/// reader is closed in finally even if a cast throws. The connection stays open for later
		/// commands.
		/// </summary>
		private void LoadTransactionInformation()
		{
			SqlDataReader dataReader = null;

			try
			{
				SqlCommand command		= DatabaseConnection.CreateCommand();
				command.CommandType		= CommandType.StoredProcedure;
				command.CommandText		= _database + ".dbo.GetTransactionInformation";
				command.Parameters.Clear();

				command.Parameters.Add( "@TransactionID",			SqlDbType.Int ).Value	= Convert.ToInt32( Request.QueryString["TransactionID"] );

				if( DatabaseConnection.State == ConnectionState.Closed )
					DatabaseConnection.Open();
                dataReader = command.ExecuteReader();

				if( dataReader.Read() )
				{
					// Most string columns use Convert.ToString, which maps DBNull to an empty
					// string. The columns cast directly with (string) or (int), such as Comments
					// and the item's Manufacturer, Model, AssigneeUserName and AssigneeName, must
					// not be NULL or the cast throws.
					DateTextBox.Text									= Convert.ToDateTime( dataReader["TransactionDate"] ).ToShortDateString();
					EnteredByTextBox.Text								= Convert.ToString( dataReader["FirstName"] ) + " " + Convert.ToString( dataReader["LastName"] );
					FromLocationCodeTextBox.Text						= Convert.IsDBNull( dataReader["OriginatingLocationCode"]						) ? string.Empty : Convert.ToString( dataReader["OriginatingLocationCode"] );
					FromLocationTextBox.Text							= Convert.ToString( dataReader["OriginatingLocationName"]						);
					FromLocationAddressTextBox.Text						= Convert.ToString( dataReader["OriginatingLocationStreetAddress"]				);
					FromLocationBuildingFloorTextBox.Text				= Convert.ToString( dataReader["OriginatingLocationBuildingFloor"]				);
					FromLocationCityTextBox.Text						= Convert.ToString( dataReader["OriginatingLocationCity"]						);
					FromPropertyControlCoordinatorUserIDHiddenValue.Value= Convert.IsDBNull( dataReader["OriginatingPropertyControlCoordinatorUserID"]		) ? string.Empty : Convert.ToString( dataReader["OriginatingPropertyControlCoordinatorUserID"] );
					FromPropertyControlCoordinatorNameTextBox.Text		= Convert.ToString( dataReader["OriginatingPropertyControlCoordinatorName"]		);
					FromPropertyControlCoordinatorPhoneTextBox.Text		= Utility.GetPhone( Convert.ToString( dataReader["OriginatingPropertyControlCoordinatorPhone"] ) );
					FromPropertyControlCoordinatorPagerTextBox.Text		= Utility.GetPhone( Convert.ToString( dataReader["OriginatingPropertyControlCoordinatorPager"] ) );
					FromPropertyControlCoordinatorCellTextBox.Text		= Utility.GetPhone( Convert.ToString( dataReader["OriginatingPropertyControlCoordinatorCell"] ) );
					ToLocationCodeTextBox.Text							= Convert.IsDBNull( dataReader["AssigneeLocationCode"]							) ? string.Empty : Convert.ToString( dataReader["AssigneeLocationCode"] );
					ToLocationTextBox.Text								= Convert.ToString( dataReader["AssigneeLocationName"]							);
					ToLocationAddressTextBox.Text						= Convert.ToString( dataReader["AssigneeLocationStreetAddress"]					);
					ToLocationBuildingFloorTextBox.Text					= Convert.ToString( dataReader["AssigneeLocationBuildingFloor"]					);
					ToLocationCityTextBox.Text							= Convert.ToString( dataReader["AssigneeLocationCity"]							);
					ToPropertyControlCoordinatorUserIDHiddenValue.Value	= Convert.IsDBNull( dataReader["AssigneePropertyControlCoordinatorUserID"]		) ? string.Empty : Convert.ToString( dataReader["AssigneePropertyControlCoordinatorUserID"] );
					ToPropertyControlCoordinatorNameTextBox.Text		= Convert.ToString( dataReader["AssigneePropertyControlCoordinatorName"]		);
					ToPropertyControlCoordinatorPhoneTextBox.Text		= Utility.GetPhone( Convert.ToString( dataReader["AssigneePropertyControlCoordinatorPhone"] ) 	);
					ToPropertyControlCoordinatorPagerTextBox.Text		= Utility.GetPhone( Convert.ToString( dataReader["AssigneePropertyControlCoordinatorPager"] ) 	);
					ToPropertyControlCoordinatorCellTextBox.Text		= Utility.GetPhone( Convert.ToString( dataReader["AssigneePropertyControlCoordinatorCell"] ) 	);
					CommentsTextBox.Text								= (string) dataReader["Comments"];
					// A print date here puts the form into read-only mode in OnLoad, right after
					// this call returns.
					PrintDateHiddenValue.Value							= Convert.IsDBNull(	dataReader["PrintDate"]										) ? string.Empty : Convert.ToDateTime( dataReader["PrintDate"] ).ToShortDateString();
				}

				// Moves on to the item rows. This runs even when the header set had no row, in
				// which case only the items fill in.
				dataReader.NextResult();

				// An empty or NULL TagNumber becomes "no tag", since Convert.ToString maps DBNull
				// to an empty string. NULL AssigneeUserID and RoomNumber become empty strings.
				while( dataReader.Read() )
					_transactionItems.Add( new TransactionItem(	(int) dataReader["EquipmentID"],
																(string) dataReader["Manufacturer"],
																(string) dataReader["Model"],
																Convert.ToString( dataReader["TagNumber"] ) == string.Empty ? "no tag" : Convert.ToString( dataReader["TagNumber"] ),
																Convert.IsDBNull(	dataReader["AssigneeUserID"]	) ? string.Empty : Convert.ToString( dataReader["AssigneeUserID"] ),
																(string) dataReader["AssigneeUserName"],
																(string) dataReader["AssigneeName"],
																Convert.IsDBNull(	dataReader["RoomNumber"]		) ? string.Empty : (string) dataReader["RoomNumber"] ) );
			}
			finally
			{
				if( dataReader != null )
					dataReader.Close();
			}
		}

		/// <summary>
		/// Updates the current collection of transaction items with any user changes.
		/// </summary>
		private void GetTransactionItems()
		{
			// Each repeater row posts fields that share a suffix, for example EquipmentID42,
			// UserID42, Manufacturer42, Model42, TagNumber42, DHSUserName42, UserName42,
			// RoomNumber42 and, if ticked, Delete42. Only keys starting with "EquipmentID" whose
			// value passes Utility.IsInt start a row.
			foreach( string key in Request.Form.AllKeys )
				if( key.StartsWith( "EquipmentID" ) )
				{
					if( !Utility.IsInt( Request.Form[key] ) )
						continue;

					// For the key "EquipmentID42" the suffix is "42". The suffix is then used to
					// look up the row's other fields.
					string equipmentID = key.Substring( "EquipmentID".Length );

					// Skip if user is empty or if the transaction item is supposed to be deleted.
					if(	Request.Form["UserID" + equipmentID] == string.Empty || Request.Form["Delete" + equipmentID] != null )
						continue;

					// Get the user info without the domain in the username.
					string userName = Request.Form["UserName" + equipmentID].Replace( "(" + Request.Form["DHSUserName" + equipmentID] + ")", string.Empty ).Trim();

					// A row is skipped when its UserID field is posted empty or its Delete field
					// is present. UserName has "(<DHSUserName>)" removed and is trimmed, so "A B
					// (ab1)" with DHSUserName "ab1" becomes "A B" in AssigneeName.
					// AssigneeUserName keeps the raw DHSUserName.
					TransactionItem transactionItem = new TransactionItem(	Convert.ToInt32( Request.Form["EquipmentID" + equipmentID] ),
																			Request.Form["Manufacturer" + equipmentID],
																			Request.Form["Model" + equipmentID],
																			Request.Form["TagNumber" + equipmentID],
																			Request.Form["UserID" + equipmentID],
																			Request.Form["DHSUserName" + equipmentID],
																			userName,
																			Request.Form["RoomNumber" + equipmentID] );

					// Add the transaction item ONLY if it isn't already there.
					if( !_transactionItems.Contains( transactionItem ) )
						_transactionItems.Add( transactionItem );
				}
		}

		/// <summary>
		/// Returns without saving, and without any message, when no items were posted. Otherwise a
		/// single procedure call saves the header fields and all items, the items passed as one XML
		/// string.
		/// </summary>
		private void SaveButton_Click( object sender, EventArgs e )
		{
			// Don't save without any transaction items.
			if( _transactionItems.Count == 0 )
				return;

			SqlCommand command = DatabaseConnection.CreateCommand();
			command.CommandType										= CommandType.StoredProcedure;
			command.CommandText										= _database + ".dbo.SaveMoveTransaction";
			command.Parameters.Clear();

			// Make the xml for the transaction items.
			StringBuilder	builder				= new StringBuilder();
			// One item with ID 7, user 12, name "A & B" and room 3 yields <root><transactionitem
			// equipmentid="7" assigneduserid="12" assignedusername="A &amp; B" roomnumber="3"
			// /></root>. SecurityElement.Escape keeps quotes, ampersands and angle brackets from
			// breaking the attributes. The assignedusername attribute carries the display name
			// AssigneeName, not AssigneeUserName.
			builder.Append( "<root>" );

			foreach( TransactionItem transactionItem in _transactionItems )
				builder.Append(	"<transactionitem equipmentid=\"" + transactionItem.EquipmentID +
									"\" assigneduserid=\"" + SecurityElement.Escape( transactionItem.AssigneeUserID ) +
									"\" assignedusername=\"" + SecurityElement.Escape( transactionItem.AssigneeName ) +
									"\" roomnumber=\"" + SecurityElement.Escape( transactionItem.RoomNumber ) +
									"\" />" );

			builder.Append( "</root>" );

			SqlParameter transactionIDParameter			= command.Parameters.Add( "@TransactionID",										SqlDbType.Int		);
			transactionIDParameter.Direction			= ParameterDirection.InputOutput;
			// An empty hidden field sends NULL, otherwise the existing ID. Because the parameter
			// is InputOutput, the procedure's value is read back after execution.
			transactionIDParameter.Value				= TransactionIDHiddenValue.Value == string.Empty ? DBNull.Value : (object) Convert.ToInt32( TransactionIDHiddenValue.Value );
			command.Parameters.Add( "@TransactionUserID",									SqlDbType.Int		).Value	= LanraZoUser.UserID;
			// Convert.ToDateTime throws FormatException if the date text cannot be parsed, and no
			// check precedes it.
			command.Parameters.Add( "@TransactionDate",										SqlDbType.DateTime	).Value	= Convert.ToDateTime( DateTextBox.Text );
			// The empty test uses the untrimmed text, so a code of only spaces is sent as ""
			// rather than NULL.
			command.Parameters.Add( "@OriginatingLocationCode",								SqlDbType.VarChar, 50	).Value	= FromLocationCodeTextBox.Text == string.Empty ? DBNull.Value : (object) FromLocationCodeTextBox.Text.Trim();
			command.Parameters.Add( "@OriginatingLocationName",								SqlDbType.VarChar, 50	).Value	= FromLocationTextBox.Text.Trim();
			command.Parameters.Add( "@OriginatingLocationStreetAddress",					SqlDbType.VarChar, 50	).Value	= FromLocationAddressTextBox.Text.Trim();
			command.Parameters.Add( "@OriginatingLocationBuildingFloor",					SqlDbType.VarChar, 50	).Value	= FromLocationBuildingFloorTextBox.Text.Trim();
			command.Parameters.Add( "@OriginatingLocationCity",								SqlDbType.VarChar, 50	).Value	= FromLocationCityTextBox.Text.Trim();
			command.Parameters.Add( "@OriginatingPropertyControlCoordinatorUserID",			SqlDbType.Int		).Value	= FromPropertyControlCoordinatorUserIDHiddenValue.Value == string.Empty ? DBNull.Value : (object) Convert.ToInt32( FromPropertyControlCoordinatorUserIDHiddenValue.Value );
			command.Parameters.Add( "@OriginatingPropertyControlCoordinatorName",			SqlDbType.VarChar, 100	).Value	= FromPropertyControlCoordinatorNameTextBox.Text.Trim();
			// Only digits are kept, so "(555) 123-4567" is sent as "5551234567". Ten digits fit
			// the VarChar(10) parameter.
			command.Parameters.Add( "@OriginatingPropertyControlCoordinatorPhone",			SqlDbType.VarChar, 10	).Value	= Regex.Replace( FromPropertyControlCoordinatorPhoneTextBox.Text, @"\D", string.Empty, RegexOptions.Compiled );
			command.Parameters.Add( "@OriginatingPropertyControlCoordinatorPager",			SqlDbType.VarChar, 10	).Value	= Regex.Replace( FromPropertyControlCoordinatorPagerTextBox.Text, @"\D", string.Empty, RegexOptions.Compiled );
			command.Parameters.Add( "@OriginatingPropertyControlCoordinatorCell",			SqlDbType.VarChar, 10	).Value	= Regex.Replace( FromPropertyControlCoordinatorCellTextBox.Text, @"\D", string.Empty, RegexOptions.Compiled );
			command.Parameters.Add( "@AssigneeLocationCode",								SqlDbType.VarChar, 50	).Value	= ToLocationCodeTextBox.Text == string.Empty ? DBNull.Value : (object) ToLocationCodeTextBox.Text.Trim();
			command.Parameters.Add( "@AssigneeLocationName",								SqlDbType.VarChar, 50	).Value	= ToLocationTextBox.Text.Trim();
			command.Parameters.Add( "@AssigneeLocationStreetAddress",						SqlDbType.VarChar, 50	).Value	= ToLocationAddressTextBox.Text.Trim();
			command.Parameters.Add( "@AssigneeLocationBuildingFloor",						SqlDbType.VarChar, 50	).Value	= ToLocationBuildingFloorTextBox.Text.Trim();
			command.Parameters.Add( "@AssigneeLocationCity",								SqlDbType.VarChar, 50	).Value	= ToLocationCityTextBox.Text.Trim();
			command.Parameters.Add( "@AssigneePropertyControlCoordinatorUserID",			SqlDbType.Int		).Value	= ToPropertyControlCoordinatorUserIDHiddenValue.Value == string.Empty ? DBNull.Value : (object) Convert.ToInt32( ToPropertyControlCoordinatorUserIDHiddenValue.Value );
			command.Parameters.Add( "@AssigneePropertyControlCoordinatorName",				SqlDbType.VarChar, 100	).Value	= ToPropertyControlCoordinatorNameTextBox.Text.Trim();
			command.Parameters.Add( "@AssigneePropertyControlCoordinatorPhone",				SqlDbType.VarChar, 10	).Value	= Regex.Replace( ToPropertyControlCoordinatorPhoneTextBox.Text, @"\D", string.Empty, RegexOptions.Compiled );
			command.Parameters.Add( "@AssigneePropertyControlCoordinatorPager",				SqlDbType.VarChar, 10	).Value	= Regex.Replace( ToPropertyControlCoordinatorPagerTextBox.Text, @"\D", string.Empty, RegexOptions.Compiled );
			command.Parameters.Add( "@AssigneePropertyControlCoordinatorCell",				SqlDbType.VarChar, 10	).Value	= Regex.Replace( ToPropertyControlCoordinatorCellTextBox.Text, @"\D", string.Empty, RegexOptions.Compiled );
			command.Parameters.Add( "@Comments",											SqlDbType.Text		).Value	= CommentsTextBox.Text.Trim();
			command.Parameters.Add( "@TransactionItemXML",									SqlDbType.Text		).Value	=  builder.ToString();

			if( DatabaseConnection.State == ConnectionState.Closed )
				DatabaseConnection.Open();
            command.ExecuteNonQuery();

			// Storing the returned ID means the next Save posts this ID instead of NULL, and
			// Delete has an ID to send.
			TransactionIDHiddenValue.Value	= Convert.ToString( transactionIDParameter.Value );
			PrintButton.Visible = true;
		}

		/// <summary>
		/// Reads the ID from the hidden field. This button is visible only when that field is
		/// non-empty, which keeps Convert.ToInt32 from seeing an empty string. The procedure's
		/// output bit decides between leaving the page and showing the cannot-delete message.
		/// </summary>
		private void DeleteButton_Click( object sender, EventArgs e )
		{
			SqlCommand command		= DatabaseConnection.CreateCommand();
			command.CommandType		= CommandType.StoredProcedure;
			command.CommandText		= _database + ".dbo.DeleteMoveTransaction";
			command.Parameters.Clear();

			command.Parameters.Add( "@TransactionID",			SqlDbType.Int	 ).Value	= Convert.ToInt32( TransactionIDHiddenValue.Value );
			SqlParameter deleteParameter = command.Parameters.Add( "@WasTransactionDeleted",SqlDbType.Bit	 );
			deleteParameter.Direction	= ParameterDirection.Output;

			if( DatabaseConnection.State == ConnectionState.Closed )
				DatabaseConnection.Open();
            command.ExecuteNonQuery();

			// The output bit is cast straight to bool, so this line depends on the procedure
			// always setting @WasTransactionDeleted.
			if( (bool) deleteParameter.Value )
				RedirectToHomePage();
			else
				UnableToDeleteTransactionPlaceHolder.Visible = true;
		}

		private void CancelButton_Click( object sender, EventArgs e )
		{
			RedirectToHomePage();
		}

		/// <summary>
		/// Response.Redirect with a single argument ends the current response, so no code after the
		/// call runs. The target is the module's SearchEquipment page, with the URL built by
		/// LanraZoPage.GetUrl.
		/// </summary>
		private void RedirectToHomePage()
		{
			Response.Redirect( LanraZoPage.GetUrl( "TORVILIOEquipment", "SearchEquipment", false ) );
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// These three properties wrap the fields that only LoadEquipmentInformation sets. They are
		/// empty strings when a transaction, rather than a single piece of equipment, was loaded.
		/// </summary>
		protected string Manufacturer
		{
			get { return _manufacturer; }
			set { _manufacturer = value; }
		}

		protected string Model
		{
			get { return _model; }
			set { _model = value; }
		}

		protected string TagNumber
		{
			get { return _tagNumber; }
			set { _tagNumber = value; }
		}

		#endregion Properties
	}
}
