/*
 * Checks the cookie that carries the logged-in user: the encryptor round-trips a value, and a
 * missing or unreadable cookie leaves LanraZoUser anonymous with no authority. These tests build a
 * context with WebContext.Start instead of requesting pages from the running site.
 */
using System;
using System.Web;
using Xunit;

namespace LanraZo.Tests
{
	public class CookieTests
	{
		/// <summary>
		/// The encryptor is reached by reflection from the assembly that holds LanraZoUser; passing
		/// true to CreateInstance allows a non-public parameterless constructor.
		/// </summary>
		private static string Encrypt(string text)
		{
			Type encryptorType = typeof(LanraZoUser).Assembly.GetType("LanraZo.CookieEncryptor");
			object encryptor = Activator.CreateInstance(encryptorType, true);
			return (string)encryptorType.GetMethod("EncryptText").Invoke(encryptor, new object[] { text });
		}

		private static string Decrypt(string text)
		{
			Type encryptorType = typeof(LanraZoUser).Assembly.GetType("LanraZo.CookieEncryptor");
			object encryptor = Activator.CreateInstance(encryptorType, true);
			return (string)encryptorType.GetMethod("DecryptText").Invoke(encryptor, new object[] { text });
		}

		[Fact]
		public void TheCookieValueIsEncryptedAndComesBack()
		{
			string cookieValue = Encrypt("admin");

			Assert.NotEqual("admin", cookieValue);
			Assert.DoesNotContain("admin", Convert.FromBase64String(cookieValue).ToString());
			Assert.Equal("admin", Decrypt(cookieValue));
		}

		/// <summary>
		/// Covers no header, an empty value, text that is not base64, and a base64 value that must
		/// not yield a user.
		/// </summary>
		[Theory]
		[InlineData(null)]
		[InlineData("LanraZoUser=")]
		[InlineData("LanraZoUser=not-base64!")]
		[InlineData("LanraZoUser=AAAAAAAAAAAAAAAAAAAAAA==")]
		public void WithoutAValidCookieTheUserIsAnonymous(string cookieHeader)
		{
			WebContext.Start(System.IO.Path.GetTempPath(), cookieHeader);

			LanraZoUser user = LanraZoUser.GetLanraZoUser();

			Assert.False(user.IsLoggedIn);
			Assert.False(user.CanViewInactiveItems);
			Assert.Equal(0, user.MaxAuthority);
			// An anonymous user gets authority 0 even when given a lineage string.
			Assert.Equal(0, user.GetAuthorityForLineage(",1,5,,12"));
			Assert.False(user.IsInGroup(1));
		}

		[Fact]
		public void ClearCookieSendsAnExpiredEmptyCookie()
		{
			HttpContext context = WebContext.Start(System.IO.Path.GetTempPath(), null);

			LanraZoUser.GetLanraZoUser().ClearCookie();

			HttpCookie cookie = context.Response.Cookies["LanraZoUser"];
			Assert.Equal(string.Empty, cookie.Value);
			// An expiry earlier than now tells the browser to drop the cookie.
			Assert.True(cookie.Expires < DateTime.Now);
		}
	}
}
