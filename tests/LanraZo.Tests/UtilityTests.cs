/*
 * Checks the Utility helpers for query string values, media names, phone numbers and date ranges
 * against fixed inputs.
 */
using System;
using Xunit;

namespace LanraZo.Tests
{
	public class UtilityTests
	{
		[Fact]
		public void QueryStringValuesFallBackToTheirDefaults()
		{
			Assert.Equal(12, Utility.GetInt("12", 0));
			// Anything that does not parse, null included, returns the given default.
			Assert.Equal(7, Utility.GetInt("twelve", 7));
			Assert.Equal(7, Utility.GetInt(null, 7));
			Assert.True(Utility.IsInt("5"));
			Assert.False(Utility.IsInt(""));
			Assert.Equal(new DateTime(2026, 3, 1), Utility.GetDateTime("3/1/2026", DateTime.MinValue));
			Assert.Equal(DateTime.MinValue, Utility.GetDateTime("soon", DateTime.MinValue));
			Assert.Equal("screen", Utility.GetString(null, "screen"));
		}

		[Fact]
		public void MediaNamesMapToMediaTypes()
		{
			Assert.Equal(MediaType.File, Utility.GetMediaType("FILE"));
			Assert.Equal(MediaType.Print, Utility.GetMediaType("print"));
			// Names match without regard to case, and an unknown name maps to All.
			Assert.Equal(MediaType.All, Utility.GetMediaType("paper"));
		}

		[Fact]
		public void PhoneNumbersAreCheckedAndFormatted()
		{
			// A leading 1 is dropped. An extension and a type are appended after the number, and
			// an empty extension drops both.
			Assert.Equal("(217) 555-0142", Utility.GetPhone("1-217-555-0142"));
			Assert.StartsWith("(217) 555-0142 ", Utility.GetPhone("2175550142", "12", "Fax"));
			Assert.EndsWith(" 12 Fax", Utility.GetPhone("2175550142", "12", "Fax"));
			Assert.Equal("(217) 555-0142", Utility.GetPhone("2175550142", "", "Voice"));
			Assert.True(Utility.IsPhone("(217) 555-0142"));
			Assert.False(Utility.IsPhone("555-0142"));
			Assert.Equal("2175550142", Utility.GetPhoneDigits("(217) 555-0142"));
		}

		[Fact]
		public void SqlDatesAreWithinSqlServersRange()
		{
			Assert.True(Utility.IsSqlDate("12/10/2026"));
			// SQL Server's datetime range starts in 1753, so 1700 falls outside it.
			Assert.False(Utility.IsSqlDate("1/1/1700"));
			Assert.False(Utility.IsSqlDate("next week"));
		}
	}
}
