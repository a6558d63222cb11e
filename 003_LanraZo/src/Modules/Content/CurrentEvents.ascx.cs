/*
 * Lists the week's events for the current section, grouped into one list per calendar day, and
 * binds those day lists to a repeater. OnLoad reads dbo.GetWeeklyEvents, which must return rows
 * ordered so that each start date's day forms one contiguous run. A new day list begins whenever
 * the day changes. Inactive events are filtered out for users who cannot see them, and days left
 * empty are dropped. During rendering, GetDayHeader walks the day lists with a counter, and
 * GetEventItemAttribute formats each event's fields as HTML.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web.Caching;
using System.Web.UI.WebControls;

namespace LanraZo.Modules.Content
{
    /// <summary>
    ///   Summary description for CurrentEvents.
    /// </summary>
    public class CurrentEvents : LanraZoBaseCachedUserControl
    {
        protected Repeater EventRepeater;

        /// <summary>
        /// Each entry is an IList of EventItem for one day, and every stored list has at least one
        /// item.
        /// </summary>
        private IList _days;
        /// <summary>
        /// Advanced once per GetDayHeader call so that each call reads the next day list.
        /// </summary>
        private int _dayCounter;

        public CurrentEvents()
        {
            _days = new ArrayList();
            _dayCounter = 0;
        }

        #region Nested Classes

        private class EventItem
        {
            public int ItemID;
            public string Title;
            public string Summary;
            public bool Inactive;
            public bool Restricted;
            public DateTime StartDate;
            public DateTime EndDate;
            public string Location;
            public string ContactName;
            public string ContactPhoneNumber;
            public string ContactPhoneType;
            public string ContactEmail;
            public string Division;

            /// <summary>
            /// Expects a number of at least six digits and splits it 3-3-rest. For example,
            /// "1234567890" with type "cell" becomes "(123) 456-7890 cell". An empty number gives
            /// an empty string.
            /// </summary>
            public string ContactPhone
            {
                get
                {
                    return (ContactPhoneNumber != string.Empty ? "(" + ContactPhoneNumber.Substring(0, 3) + ") " + ContactPhoneNumber.Substring(3, 3) + "-" + ContactPhoneNumber.Substring(6) + (ContactPhoneType != string.Empty ? " " + ContactPhoneType : string.Empty) : string.Empty);
                }
            }
        }

        #endregion

        #region Event Handling

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!this.ShouldCache || !this.IsCached)
            {
                SqlCommand command = this.DatabaseConnection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "dbo.GetWeeklyEvents";

                // add search parameters
                command.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;
                command.Parameters.Add("@SectionID", SqlDbType.Int).Value = this.LanraZoItem.SectionID;
                // The scope ID sent is 3 when the section is the site itself and 2 otherwise.
                command.Parameters.Add("@ScopeTypeID", SqlDbType.Int).Value = (this.LanraZoItem.SectionID == this.LanraZoPage.SiteID ? 3 : 2);
                command.Parameters.Add("@CurrentDate", SqlDbType.DateTime).Value = this.LanraZoPage.DisplayDate;
                command.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = this.LanraZoUser.CanViewInactiveItems;

                SqlDataReader reader = null;
                try
                {
                    IList dayList = null;
                    // DateTime.MinValue makes the first row start a new day list.
                    DateTime previousDate = DateTime.MinValue;

                    if (this.DatabaseConnection.State == ConnectionState.Closed)
                    {
                        this.DatabaseConnection.Open();
                    }

                    reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        // Only the calendar day is compared, so events at different times on the
                        // same day share one list.
                        if (previousDate.Date != Convert.ToDateTime(reader["StartDate"]).Date)
                        {
                            // A finished day is kept only if at least one of its events passed the
                            // inactive filter.
                            if ((dayList != null) && (dayList.Count != 0))
                            {
                                _days.Add(dayList);
                            }
                            dayList = new ArrayList();
                        }

                        EventItem eventItem = new EventItem();
                        eventItem.ItemID = (int)reader["ItemID"];
                        eventItem.Title = (string)reader["Title"];
                        eventItem.Summary = (string)reader["Summary"];
                        eventItem.Inactive = (bool)reader["Inactive"];
                        eventItem.Restricted = (bool)reader["Restricted"];
                        eventItem.StartDate = (DateTime) reader["StartDate"];
                        eventItem.EndDate = (DateTime)reader["EndDate"];
                        eventItem.Location = (string)reader["Location"];
                        eventItem.ContactName = (string)reader["ContactName"];
                        eventItem.ContactPhoneNumber = (string)reader["ContactPhone"];
                        eventItem.ContactPhoneType = (string)reader["ContactPhoneType"];
                        eventItem.ContactEmail = (string)reader["ContactEmail"];
                        eventItem.Division = (string)reader["SectionName"];

                        // The procedure already receives @ViewInactiveItems. This filter removes
                        // inactive events for users without that right, and their day may then
                        // drop out at the Count check.
                        if (!eventItem.Inactive || this.LanraZoUser.CanViewInactiveItems)
                        {
                            dayList.Add(eventItem);
                        }

                        // previousDate is updated even for filtered events, so a skipped event
                        // still belongs to its own day.
                        previousDate = eventItem.StartDate;
                    }

                    if ((dayList != null) && (dayList.Count != 0))
                    {
                        _days.Add(dayList);
                    }

                    EventRepeater.DataSource = _days;
                    EventRepeater.DataBind();
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Must be called exactly once per day list, in the repeater's order, because the counter
        /// indexes _days. It shows the later of the day's first start date and the page display
        /// date, so an event that started earlier is headed with the display date. The year is
        /// added only when that date is not in the current year.
        /// </summary>
        protected string GetDayHeader()
        {
            _dayCounter++;
            DateTime date = ((EventItem)((IList)_days[_dayCounter - 1])[0]).StartDate;
            DateTime showDate = date > this.LanraZoPage.DisplayDate ? date : this.LanraZoPage.DisplayDate;
            if (showDate.Year == DateTime.Now.Year)
            {
                return showDate.ToString("dddd, MMMM d");
            }
            return showDate.ToString("dddd, MMMM d, yyyy");
        }

        /// <summary>
        /// Returns one display field of an EventItem as a string; an unknown attributeName or a
        /// non-EventItem throws. Location, summary and contact details are HTML-encoded and
        /// followed by a line break when present. Empty fields give an empty string.
        /// </summary>
        protected string GetEventItemAttribute(object dataItem, string attributeName)
        {
            EventItem eventItem = dataItem as EventItem;
            if (eventItem == null)
            {
                throw new ApplicationException("Invalid eventItem.");
            }

            switch (attributeName)
            {
                case "ItemID":
                    {
                        return eventItem.ItemID.ToString();
                    }
                case "Title":
                    {
                        return eventItem.Title;
                    }
                case "InactiveIcon":
                    {
                        return this.LanraZoPage.GetSmallInactiveImg(eventItem.Inactive);
                    }
                case "RestrictedIcon":
                    {
                        return this.LanraZoPage.GetSmallRestrictedImg(eventItem.Restricted);
                    }
                case "EventDates":
                    {
                        // A midnight time counts as no time, so it is cut off and only the month
                        // and day are shown.
                        string startDate = eventItem.StartDate.ToString("MMMM d, h:mm tt").Replace(", 12:00 AM", string.Empty);
                        string endDate;

                        // For a same-day event, the end drops its month and day. For example, 9:00
                        // AM to 5:00 PM shows the start's month and day with "9:00 AM &ndash; 5:00
                        // PM". An end at midnight on the same day becomes empty, and then no dash
                        // is shown.
                        if (eventItem.StartDate.Date == eventItem.EndDate.Date)
                        {
                            endDate = eventItem.EndDate.ToString("MMMM d, h:mm tt").Replace(eventItem.StartDate.ToString("MMMM d, "), string.Empty).Replace("12:00 AM", string.Empty);
                        }
                        else
                        {
                            endDate = eventItem.EndDate.ToString("MMMM d, h:mm tt").Replace(", 12:00 AM", string.Empty);
                        }

                        return startDate + (endDate != string.Empty ? " &ndash; " + endDate : string.Empty);
                    }
                case "Location":
                    {
                        return (eventItem.Location != string.Empty ? Server.HtmlEncode(eventItem.Location) + "<br />" : string.Empty);
                    }
                case "Summary":
                    {
                        return (eventItem.Summary != string.Empty ? Server.HtmlEncode(eventItem.Summary) + "<br />" : string.Empty);
                    }
                case "ContactInformation":
                    {
                        // Returns nothing, not even a line break, when the name, phone and email
                        // are all empty.
                        if ((eventItem.ContactName == string.Empty) && (eventItem.ContactPhoneNumber == string.Empty) && (eventItem.ContactEmail == string.Empty))
                        {
                            return string.Empty;
                        }

                        return
                            (eventItem.ContactName != string.Empty ? Server.HtmlEncode(eventItem.ContactName) + " " : string.Empty) +
                            (eventItem.ContactPhoneNumber != string.Empty ? eventItem.ContactPhone + " " : string.Empty) +
                            (eventItem.ContactEmail != string.Empty ? "<a class=\"mailto\" href=\"mailto:" + Server.HtmlEncode(eventItem.ContactEmail) + "\">" + Server.HtmlEncode(eventItem.ContactEmail) + "</a>" : string.Empty) +
                            "<br />";
                    }
                case "Division":
                    {
                        return eventItem.Division;
                    }
            }

            throw new ApplicationException("Invalid attributeName.");
        }

        #endregion

        #region ICached

        /// <summary>
        /// Cached only for users who cannot view inactive items and only when the page shows
        /// today's date, so views of other dates are always queried.
        /// </summary>
        public override bool ShouldCache
        {
            get
            {
                //determine when to cache the results
                return (!this.LanraZoUser.CanViewInactiveItems && this.LanraZoPage.DisplayDate.Date == DateTime.Now.Date);
            }
        }

        public override string CacheKey
        {
            get
            {
                return "Site" + this.LanraZoItem.SiteID + "Item" + this.LanraZoItem.ItemID + "CurrentEvents";
            }
        }

        /// <summary>
        /// Clears the entry of the control on the item whose ID equals the event's SectionID. For
        /// site-scoped events it also clears the entry keyed by the event's SiteID.
        /// </summary>
        public static void RemoveFromCache(LanraZoItem eventItem, LanraZoPage page)
        {
            page.Cache.Remove("Site" + page.SiteID + "Item" + eventItem.SectionID + "CurrentEvents");

            if (eventItem.ScopeType == ScopeType.Site)
            {
                page.Cache.Remove("Site" + page.SiteID + "Item" + eventItem.SiteID+ "CurrentEvents");
            }
        }
        #endregion
    }
}
