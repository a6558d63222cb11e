/*
 * Starts the site once for the test classes of the "Site" collection and gives the tests a small
 * HTTP client that acts like a browser on its ASP.NET pages. SiteFixture runs start.sh before the
 * first test of the collection. Browser keeps one HttpClient and cookie container, stores each
 * response and its body, and builds each Post from the inputs, text areas and selects of the last
 * body, then posts to that page's address. A test must therefore Get a page before posting its
 * form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace LanraZo.Tests
{
	/// <summary>
	/// The running site, started once for all the tests with the README's start command.
	/// </summary>
	public class SiteFixture
	{
		/// <summary>
		/// The port comes from LANRAZO_HTTP_PORT or is 8080, and the trailing slash lets page paths
		/// be appended.
		/// </summary>
		public static readonly string Url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("LANRAZO_HTTP_PORT") ?? "8080") + "/";

		public SiteFixture()
		{
			// The script is looked for five levels above the test assembly's directory.
			string root = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
			ProcessStartInfo info = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = root, UseShellExecute = false };
			info.EnvironmentVariables["LANRAZO_SKIP_BUILD"] = "1";
			Process start = Process.Start(info);
			start.WaitForExit();
			// A failing start makes the fixture throw, so the tests of the collection fail.
			Assert.Equal(0, start.ExitCode);
		}
	}

	/// <summary>
	/// Binds the name "Site" to SiteFixture, which xUnit creates once for all classes in the
	/// collection.
	/// </summary>
	[CollectionDefinition("Site")]
	public class SiteCollection : ICollectionFixture<SiteFixture> { }

	/// <summary>
	/// A browser of the site: it keeps its cookies, follows redirects and posts forms back
	/// with the fields of the page it last got.
	/// </summary>
	public class Browser
	{
		/// <summary>
		/// Each Browser has its own client and cookies, so logins in one test do not carry into
		/// another Browser.
		/// </summary>
		private readonly HttpClient _client;
		/// <summary>
		/// Set by every request through Read, together with Html, the body of that response.
		/// </summary>
		public HttpResponseMessage Response;
		public string Html;

		public Browser()
		{
			Cookies = new CookieContainer();
			_client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies });
		}

		public CookieContainer Cookies { get; private set; }
		/// <summary>
		/// The request of the last response, which is the final address after any redirect.
		/// </summary>
		public Uri Location { get { return Response.RequestMessage.RequestUri; } }

		public string Get(string path)
		{
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, SiteFixture.Url + path);
			// Sends the previous page as the Referer, as a browser following a link would.
			if (Response != null) request.Headers.Referrer = Location;
			return Read(_client.SendAsync(request).Result);
		}

		/// <summary>Posts these fields to a page, as a script of the site does.</summary>
		public string PostTo(string path, params string[] fieldsAndValues)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			// Arguments come in name and value pairs.
			for (int i = 0; i < fieldsAndValues.Length; i += 2) form[fieldsAndValues[i]] = fieldsAndValues[i + 1];
			return Read(_client.PostAsync(SiteFixture.Url + path, new FormUrlEncodedContent(form)).Result);
		}

		/// <summary>Posts the page's form back, with these fields (named by the end of their name) and the button.</summary>
		public string Post(string button, params string[] fieldsAndValues)
		{
			Dictionary<string, string> form = Fields();
			// Each given name is matched against every name attribute in the page, so a short name
			// such as "Name3" reaches its full control name.
			for (int i = 0; i < fieldsAndValues.Length; i += 2)
				form[FieldName(fieldsAndValues[i], Regex.Matches(Html, "name=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value))] = fieldsAndValues[i + 1];
			if (button != null)
			{
				// The clicked button is sent under its full name with its displayed value, as a
				// browser sends only the submit it used; a button not found is sent under the
				// given name with an empty value.
				Match submit = Regex.Match(Html, "<input[^>]*name=\"([^\"]*" + button + ")\"[^>]*value=\"([^\"]*)\"");
				form[submit.Success ? submit.Groups[1].Value : button] = submit.Success ? WebUtility.HtmlDecode(submit.Groups[2].Value) : "";
			}
			// Posts back to the page last fetched, which is what an ASP.NET form does.
			return Read(_client.PostAsync(Location, new FormUrlEncodedContent(form)).Result);
		}

		private static string FieldName(string name, IEnumerable<string> names)
		{
			// Matches a name exactly or as the last part after '$', so "UserNameTextBox" finds a
			// name like "Main$UserNameTextBox"; the first match wins, and an unknown name is sent
			// as given.
			return names.FirstOrDefault(n => n == name || n.EndsWith("$" + name)) ?? name;
		}

		public Dictionary<string, string> Fields()
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
			{
				string type = Attribute(input.Value, "type") ?? "text";
				string name = Attribute(input.Value, "name");
				// Buttons are left out, since only the clicked one is sent by Post.
				if (name == null || type == "submit" || type == "button" || type == "image") continue;
				// Unchecked boxes and radios send nothing; the test is on the whole tag text.
				if ((type == "checkbox" || type == "radio") && !input.Value.Contains("checked")) continue;
				// A checked box without a value sends "on", as browsers do.
				fields[name] = Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : "");
			}
			foreach (Match textArea in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
				fields[textArea.Groups[1].Value] = WebUtility.HtmlDecode(textArea.Groups[2].Value);
			foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
			{
				// Finds a selected option whatever the order of its selected and value attributes;
				// only one group fills, so joining both gives its value.
				Match selected = Regex.Match(select.Groups[2].Value, "<option[^>]*selected[^>]*value=\"([^\"]*)\"|<option[^>]*value=\"([^\"]*)\"[^>]*selected");
				Match first = Regex.Match(select.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"");
				if (!first.Success) continue; // a browser sends nothing for a list without options
				// With nothing selected, the first option is sent, as a browser would.
				fields[select.Groups[1].Value] = WebUtility.HtmlDecode(selected.Success ? selected.Groups[1].Value + selected.Groups[2].Value : first.Groups[1].Value);
			}
			return fields;
		}

		private static string Attribute(string tag, string name)
		{
			// The leading whitespace keeps "name" from matching inside another attribute name such
			// as "data-name".
			Match match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
			return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value) : null;
		}

		public string Send(HttpRequestMessage request)
		{
			return Read(_client.SendAsync(request).Result);
		}

		private string Read(HttpResponseMessage response)
		{
			Response = response;
			// Waits on the tasks, so every request runs to the end before the call returns.
			Html = response.Content.ReadAsStringAsync().Result;
			return Html;
		}

		/// <summary>Logs in through the Login page.</summary>
		public Browser LogIn(string userName, string password)
		{
			Get("page.aspx?module=1&type=0");
			// The login fields are given by the end of their names and resolved against the form
			// just fetched.
			Post("LoginButton", "UserNameTextBox", userName, "PasswordTextBox", password);
			return this;
		}
	}
}
