/*
 * Sets up the process-wide state that lets page.aspx code run inside a test: writable app
 * settings, hosting data for the application domain, and HttpContext.Current. Each call to Start
 * replaces that state, so the latest call wins.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Reflection;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace LanraZo.Tests
{
	/// <summary>
	/// An HttpContext for one request to page.aspx in a web root folder, as the site's classes
	/// read it through HttpContext.Current.
	/// </summary>
	public static class WebContext
	{
		public static HttpContext Start(string webRoot, string cookieHeader)
		{
			// AppSettings is read-only once loaded, so its internal IsReadOnly flag is cleared by
			// reflection before the encryption key and initialization vector settings are given
			// test values.
			NameValueCollection appSettings = ConfigurationSettings.AppSettings;
			typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(appSettings, false, null);
			appSettings["EncryptionKey"] = "LanraZoTestKey16";
			appSettings["EncryptionInitializationVector"] = "LanraZoTestIV16!";
			// These values give ASP.NET a virtual root of / and the web root as its physical path,
			// which SimpleWorkerRequest needs outside a hosted domain.
			AppDomain.CurrentDomain.SetData(".appVPath", "/");
			AppDomain.CurrentDomain.SetData(".appPath", webRoot);
			AppDomain.CurrentDomain.SetData(".appDomain", "*");
			HttpContext.Current = new HttpContext(new Request(webRoot, cookieHeader));
			return HttpContext.Current;
		}

		private class Request : SimpleWorkerRequest
		{
			private string _webRoot;
			private string _cookieHeader;

			public Request(string webRoot, string cookieHeader) : base("/", webRoot, "page.aspx", "", TextWriter.Null)
			{
				_webRoot = webRoot;
				_cookieHeader = cookieHeader;
			}

			public override string MapPath(string path)
			{
				// The leading slash is removed because Path.Combine would otherwise return the
				// rooted path unchanged.
				return Path.Combine(_webRoot, path.TrimStart('/'));
			}

			public override string GetKnownRequestHeader(int index)
			{
				// Only the cookie header comes from the given text. Every other header falls back
				// to the base request.
				return index == HeaderCookie ? _cookieHeader : base.GetKnownRequestHeader(index);
			}
		}
	}
}
