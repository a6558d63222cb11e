using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Caching;

namespace LanraZo.Modules.Content {
	/// <summary>
	/// Displays the events of the displayed month alongside a calendar.
	/// </summary>
	public class EventsSideBar : LanraZoBaseCachedUserControl {
		protected System.Web.UI.WebControls.Repeater EventsRepeater;
		protected System.Web.UI.WebControls.Repeater CalendarRepeater;
		private bool _hasVisibleEvent;
		private LanraZoItem _itemToGetCalendarFor;
		private int _itemIDToGetCalendarFor;

		public EventsSideBar() {
			_hasVisibleEvent = false;
		}

		protected int CalendarToUse {
			get { return _itemIDToGetCalendarFor; }
			set { _itemIDToGetCalendarFor = value; }
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			EventsRepeater.ItemCreated += new RepeaterItemEventHandler(EventsRepeater_ItemCreated);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			// Figure out what calendar we are supposed to use
			// Two possibilities exist: a calendar query string parameter has been passed in, or none has been.
			// If one has been, then that will become the item to get the calendar for by default
			// If one has not been, then this item (most likely a calendar item) will be used
			_itemToGetCalendarFor = (Utility.IsInt(Request.QueryString["calendar"]) ?
					LanraZoItem.GetLanraZoItem(Convert.ToInt32(Request.QueryString["calendar"]), LanraZoPage.SiteID, LanraZoPage)
					: LanraZoItem);
			_itemIDToGetCalendarFor = (_itemToGetCalendarFor.Type == ItemType.Event ? _itemToGetCalendarFor.ParentID : _itemToGetCalendarFor.ItemID);

			// Abort if caching is on, and there is a cached version
			if (!this.ShouldCache || !this.IsCached) {

				// Create the Command for grabbing the events and grabbing the status of other controls that may be showing on the page
				SqlCommand cmd = this.DatabaseConnection.CreateCommand();
				cmd.CommandText = "dbo.GetSideBarEvents";
				cmd.CommandType = CommandType.StoredProcedure;

				// Setup the Command's parameters
				DateTime firstOfMonth = this.LanraZoPage.DisplayDate.AddDays(1 - this.LanraZoPage.DisplayDate.Day);
				cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = this.CalendarToUse;
				cmd.Parameters.Add("@SiteID", SqlDbType.Int).Value = LanraZoPage.SiteID;
				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = _itemToGetCalendarFor.SectionID;
				cmd.Parameters.Add("@Scope", SqlDbType.Int).Value = this.GetScopeType();
				cmd.Parameters.Add("@FirstOfMonth", SqlDbType.SmallDateTime).Value = firstOfMonth;
				cmd.Parameters.Add("@FirstOfNextMonth", SqlDbType.SmallDateTime).Value = firstOfMonth.AddMonths(1);

				// Open a Reader
				SqlDataReader reader = null;
				try {
					if (this.DatabaseConnection.State == ConnectionState.Closed)
						this.DatabaseConnection.Open();

					reader = cmd.ExecuteReader();

					// Give the reader to the EventsRepeater for databinding
					EventsRepeater.DataSource = reader;
					EventsRepeater.DataBind();
				} finally {
					if (reader != null) reader.Close();
				}

				// If the Events Repeater doesn't show up, then hide this control
				this.EventsRepeater.Visible = (EventsRepeater.Items.Count != 0 && (LanraZoPage.LanraZoUser.MaxAuthority > 1 || _hasVisibleEvent));
				bool ShowAlways = (LanraZoControlConfig.HasSetting("AlwaysShowCalendar") ? LanraZoControlConfig["AlwaysShowCalendar"].ToLower() == "true" : false);
				if (EventsRepeater.Visible == false && !ShowAlways)
					this.HideControl();

				// Generate and Databind the Calendar
				CalendarRepeater.DataSource = this.GenerateCalendar();
				CalendarRepeater.DataBind();
			} else if (IsCacheEmpty)
				HideControlWithoutCaching();
		}

		private void EventsRepeater_ItemCreated(object sender, RepeaterItemEventArgs e) {
			// This method is used to make sure that inactive and restricted
			// events are only shown to people that can see them. However, the
			// Event does not know about the security status of the user.
			// Therefore, we use this method to hide items when the user
			// should not see them.
			if ((e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
						&& LanraZoPage.LanraZoUser.MaxAuthority <= 1) {
				IDataRecord eventRecord = e.Item.DataItem as IDataRecord;
				if (eventRecord == null)
					throw new ApplicationException("Unable to convert the event information into a IDataRecord");

				if (Convert.ToBoolean(eventRecord["Inactive"]))
					e.Item.Visible = false;
				else if (((bool)eventRecord["Restricted"]) == true && LanraZoPage.UserAuthority < 1)
					e.Item.Visible = false;
				else {
					e.Item.Visible = true;
					_hasVisibleEvent = true;
				}
			}
		}

		#region Helper Methods
		private ScopeType GetScopeType() {
			if (_itemToGetCalendarFor.Type == ItemType.SectionPage || _itemToGetCalendarFor.Type == ItemType.SectionNewsPage || _itemToGetCalendarFor.Type == ItemType.SectionCalendarPage)
				return (_itemToGetCalendarFor.SectionID == LanraZoPage.SiteID ? ScopeType.Site : ScopeType.Section);
			else
				return ScopeType.Parent;
		}

		protected string GetEventDates(object dataItem) {
			IDataRecord eventRecord = dataItem as IDataRecord;
			if (eventRecord == null)
				throw new ApplicationException("Invalid IDataRecord");

			DateTime startDate = Convert.ToDateTime(eventRecord["StartDate"]),
					endDate = Convert.ToDateTime(eventRecord["EndDate"]);
			if (startDate.Year == endDate.Year && startDate.Month == endDate.Month && startDate.Day == endDate.Day)
				return (startDate.Month + "/" + startDate.Day);
			else
				return (startDate.Month + "/" + startDate.Day + "-<br />" + endDate.Month + "/" + endDate.Day);
		}

		private DateTime[][] GenerateCalendar() {
			DateTime displayDate = LanraZoPage.DisplayDate;

			// Get Our Cache Key
			string cacheKey = "Calendar" + displayDate.Month + displayDate.Year;

			// Return the cached calendar if there is one
			if (Cache[cacheKey] != null)
				return (DateTime[][])Cache[cacheKey];

			// Generate a calendar, save it in a DateTime[][], store it, and return it
			DateTime firstOfMonth = new DateTime(displayDate.Year, displayDate.Month, 1);
			DateTime[][] output = new DateTime[(int)Math.Ceiling((double)((DateTime.DaysInMonth(firstOfMonth.Year, firstOfMonth.Month) + (int)firstOfMonth.DayOfWeek - 1) / 7)) + 1][];

			int daysPassed = 0;
			for (int i = 0; i < output.GetLength(0); i++) {
				output[i] = new DateTime[7];
				for (int j = 0; j < 7; j++) {
					output[i][j] = firstOfMonth.AddDays(daysPassed - (int)firstOfMonth.DayOfWeek).Date;
					daysPassed++;
				}
			}
				
			Cache.Add(cacheKey, output, null, DateTime.Now.AddMinutes(60), TimeSpan.Zero, CacheItemPriority.Normal, null);

			return output;
		}
		#endregion

		#region Caching
		public override bool ShouldCache {
			get {
				return !this.LanraZoUser.CanViewInactiveItems && this.LanraZoPage.DisplayDate.Date == DateTime.Now.Date;
			}
		}

		public override string CacheKey {
			get {
				int itemIDToUse = (_itemToGetCalendarFor.Type == ItemType.SectionCalendarPage ? _itemToGetCalendarFor.SectionID : _itemToGetCalendarFor.ItemID);
				return "Site" + this.LanraZoItem.SiteID + "Item" + itemIDToUse + "EventsSideBar" + LanraZoPage.DisplayDate.Month + LanraZoPage.DisplayDate.Year;
			}
		}

		public static void RemoveFromCache(LanraZoItem eventItem, LanraZoPage page) {
			page.Cache.Remove("Site" + page.SiteID + "Item" + eventItem.ItemID + "EventsSideBar" + page.DisplayDate.Month + page.DisplayDate.Year);
			page.Cache.Remove("Site" + page.SiteID + "Item" + eventItem.ParentID + "EventsSideBar" + page.DisplayDate.Month + page.DisplayDate.Year);
			page.Cache.Remove("Site" + page.SiteID + "Item" + eventItem.SectionID + "EventsSideBar" + page.DisplayDate.Month + page.DisplayDate.Year);
			if (eventItem.ScopeType == ScopeType.Site)
				page.Cache.Remove("Site" + page.SiteID + "Item" + eventItem.SiteID + "EventsSideBar" + page.DisplayDate.Month + page.DisplayDate.Year);
		}
		#endregion
	}
}
