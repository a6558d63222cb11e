/*
 * Loads the week's news for the current site and item from a stored procedure and sorts the rows
 * into one list per calendar day. Those day lists are bound to a repeater, so each repeater item
 * is a day. The markup then calls GetDayHeader once per day, in binding order, and
 * GetNewsItemAttribute once per news entry. The query runs only when caching is off or the base
 * class finds no cached copy. RemoveFromCache rebuilds keys in the same pattern that CacheKey
 * uses.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace LanraZo.Modules.Content {
	/// <summary>
	/// Lists all of the news posted this week.
	/// </summary>
	public class CurrentNews : LanraZoBaseCachedUserControl {

		/// <summary>
		/// One row from the procedure. Rows are copied into these because the reader is closed
		/// before the templates run.
		/// </summary>
		private class NewsItem {
			public int ItemID;
			public string Title, Summary;
			public DateTime PostDate;
			public bool Inactive, Restricted;
		}
		protected System.Web.UI.WebControls.Repeater CurrentNewsRepeater;
		/// <summary>
		/// Holds one IList of NewsItem per day, in the order the rows arrive. Days with no visible
		/// items are never added.
		/// </summary>
		private IList _days;
		/// <summary>
		/// Index of the next day GetDayHeader will label. It only moves forward.
		/// </summary>
		private int _dayCounter;

		public CurrentNews() {
			_days = new ArrayList();
			_dayCounter = 0;
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			// Abort if caching is on, and there is a cached version
			if (!this.ShouldCache || !this.IsCached) {
				SqlCommand cmd = this.DatabaseConnection.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "dbo.GetWeeklyNews";
				cmd.Parameters.Add("@SiteID", SqlDbType.Int).Value = this.LanraZoPage.SiteID;
				cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = this.LanraZoItem.ItemID;
				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = this.LanraZoItem.SectionID;
				cmd.Parameters.Add("@ScopeTypeID", SqlDbType.Int).Value = GetScopeType();
				cmd.Parameters.Add("@CurrentDate", SqlDbType.SmallDateTime).Value = this.LanraZoPage.DisplayDate;
				cmd.Parameters.Add("@ViewInactiveItems", SqlDbType.Bit).Value = this.LanraZoPage.LanraZoUser.CanViewInactiveItems;
				SqlDataReader reader = null;

				try {
					// Starting at MinValue makes the first row's date differ, so the first row
					// opens a new day list.
					DateTime dayHeader = DateTime.MinValue;
					IList currDay = null;

					if (this.DatabaseConnection.State == ConnectionState.Closed)
						this.DatabaseConnection.Open();

					reader = cmd.ExecuteReader();
					while (reader.Read()) {
						// Rows are grouped only when the same date comes in a row. If the
						// procedure returns two dates in alternating order, each run becomes its
						// own day.
						if (dayHeader.Date != Convert.ToDateTime(reader["PostDate"]).Date) {
							// A day whose items were all filtered out is dropped here rather than
							// shown as an empty heading.
							if (currDay != null && currDay.Count != 0)
								_days.Add(currDay);
							currDay = new ArrayList();
						}
						NewsItem news = new NewsItem();
						news.ItemID = (int)reader["ItemID"];
						news.Title = (string)reader["Title"];
						news.Summary = (string)reader["Summary"];
						news.PostDate = (DateTime)reader["PostDate"];
						news.Inactive = (bool)reader["Inactive"];
						news.Restricted = (bool)reader["Restricted"];

						// Inactive rows are kept only for users allowed to see them.
						if (!news.Inactive || LanraZoUser.CanViewInactiveItems)
							currDay.Add(news);

						// This runs even for skipped rows, so a filtered row still counts toward
						// its day's grouping.
						dayHeader = news.PostDate;
					}
					// The last day has no following date to trigger its add, so it is flushed
					// here.
					if (currDay != null && currDay.Count != 0)
						_days.Add(currDay);
					
					CurrentNewsRepeater.DataSource = _days;
					CurrentNewsRepeater.DataBind();
				} finally {
					// The finally block closes the reader even when a cast above throws, for
					// example on a NULL Summary.
					if (reader != null)
						reader.Close();
				}
			}
		}

		/// <summary>
		/// Listing-style pages get Site scope when their section is the site itself, otherwise
		/// Section scope. For example, SectionID 5 on site 5 gives Site, and on site 7 gives
		/// Section. Any other item type gets Parent.
		/// </summary>
		private ScopeType GetScopeType() {
			if (this.LanraZoItem.Type == ItemType.SectionPage || this.LanraZoItem.Type == ItemType.SectionNewsPage
												|| this.LanraZoItem.Type == ItemType.HomePage || this.LanraZoItem.Type == ItemType.SectionCalendarPage)
				return (this.LanraZoItem.SectionID == this.LanraZoPage.SiteID ? ScopeType.Site : ScopeType.Section);
			return ScopeType.Parent;
		}

		/// <summary>
		/// Takes the first item's PostDate as the day's date. It depends on being called exactly
		/// once per repeater item, in order: a second call in the same template shifts every later
		/// header by one day.
		/// </summary>
		protected string GetDayHeader() {
			DateTime day = ((NewsItem)((IList)_days[_dayCounter])[0]).PostDate;

			_dayCounter++;

			// The year is left out only for days in the server clock's current year.
			if (day.Year == DateTime.Now.Year)
				return day.ToString("dddd, MMMM d");
			else
				return day.ToString("dddd, MMMM d, yyyy");
		}

		protected string GetNewsItemAttribute(object dataItem, string attributeName) {
			NewsItem news = dataItem as NewsItem;
			if (news == null) throw new ApplicationException("Invalid newsItem.");

			switch (attributeName) {
				case "ItemID":
					return news.ItemID.ToString();
				case "Title":
					return news.Title;
				case "InactiveIcon":
					return this.LanraZoPage.GetSmallInactiveImg(news.Inactive);
				case "RestrictedIcon":
					return this.LanraZoPage.GetSmallRestrictedImg(news.Restricted);
				case "Summary":
					string summary = news.Summary;
					// A non-empty summary is prefixed with an en dash entity. An empty one stays
					// empty, so no stray dash appears.
					return (summary.Length != 0 ? "&ndash; " + summary : summary);
				default:
					throw new ApplicationException("Invalid attributeName.");
			}
		}

		#region Caching
		/// <summary>
		/// Output is cached only for users who cannot see inactive items, and only when the page
		/// shows today's date. Any other view would store content that differs from the common one.
		/// </summary>
		public override bool ShouldCache {
			get {
				return !this.LanraZoUser.CanViewInactiveItems && this.LanraZoPage.DisplayDate.Date == DateTime.Now.Date;
			}
		}

		public override string CacheKey {
			get {
				return "Site" + this.LanraZoItem.SiteID + "Item" + this.LanraZoItem.ItemID + "CurrentNews";
			}
		}

		/// <summary>
		/// Removes the entry whose item part is the news item's SectionID. Site-scoped news also
		/// clears the entry keyed by the item's SiteID. These strings must stay in step with
		/// CacheKey.
		/// </summary>
		public static void RemoveFromCache(LanraZoItem newsItem, LanraZoPage page) {
			page.Cache.Remove("Site" + page.SiteID + "Item" + newsItem.SectionID + "CurrentNews");
			if (newsItem.ScopeType == ScopeType.Site)
				page.Cache.Remove("Site" + page.SiteID + "Item" + newsItem.SiteID + "CurrentNews");
		}
		#endregion
	}
}
