/*
 * Checks how LanraZoSiteConfig parses a site XML file into settings, modules, types and controls,
 * and how LanraZoTypeConfig accepts or refuses a single type element. LoadSiteConfig writes the
 * text into a new folder under the temp path and starts WebContext at the temp root. Only then
 * does it load the file by its relative path, so WebContext.Start must come before
 * GetLanraZoSiteConfig. Element parses a fragment into a standalone XmlElement, so type configs
 * can be built without any file.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace LanraZo.Tests
{
	public class SiteConfigTests
	{
		/// <summary>
		/// Holds one of each kind of node: a site setting, a default container, a module with a
		/// group and a type with two controls, an empty container, and a second module whose type
		/// blocks inheritance. The Template setting holds markup in a foreign namespace.
		/// </summary>
		private const string SITE_CONFIG = @"<?xml version=""1.0""?>
<site siteid=""1"" sitename=""Intranet"" sitetitle=""LanraZo Intranet"">
	<setting key=""DefaultItemID"" value=""1"" />
	<default>
		<topleft><control controlname=""Menu"" controlfile=""Menu.ascx"" /></topleft>
	</default>
	<module moduleid=""0"" modulename=""Content"" cssfile=""content.css"">
		<group groupid=""1"" groupname=""LanraZoAdmin"" />
		<type typeid=""1"" typename=""ContentItem"" pagetitle=""Page: "">
			<mainmiddle>
				<control controlname=""BaseItem"" controlfile=""BaseItem.ascx"" media=""print"">
					<setting key=""MaxVisibleNewsItems"" value=""3"" />
					<setting key=""Template""><b xmlns=""urn:x"">bold</b></setting>
				</control>
				<control controlname=""Links"" controlfile=""Links.ascx"" />
			</mainmiddle>
			<mainright isempty=""true"" />
		</type>
	</module>
	<module moduleid=""100"" modulename=""Error"">
		<type typeid=""1"" typename=""PageNotFound"" blockinheritance=""true"" />
	</module>
</site>";

		private static LanraZoSiteConfig LoadSiteConfig(string text)
		{
			// The "N" format gives 32 hex digits with no hyphens, so each call writes into its own
			// folder.
			string sitePath = "Sites/" + Guid.NewGuid().ToString("N");
			Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), sitePath));
			File.WriteAllText(Path.Combine(Path.GetTempPath(), sitePath + "/Site.config"), text);
			WebContext.Start(Path.GetTempPath(), null);
			return LanraZoSiteConfig.GetLanraZoSiteConfig(sitePath + "/Site.config");
		}

		private static XmlElement Element(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			return doc.DocumentElement;
		}

		[Fact]
		public void SiteConfigIsReadWithItsSettingsModulesTypesAndControls()
		{
			LanraZoSiteConfig site = LoadSiteConfig(SITE_CONFIG);

			Assert.Equal(1, site.SiteID);
			Assert.Equal("Intranet", site.SiteName);
			// The setting key is found in a different case: DefaultItemID is read back as
			// defaultitemid.
			Assert.Equal("1", site.GetSetting("defaultitemid"));
			Assert.False(site.HasSetting("ErrorModuleID"));
			Assert.Equal(1, site.DefaultType.TopLeftControlList.Count);

			Assert.Equal(100, site.GetModuleID("Error"));
			Assert.Equal(1, site.GetTypeID("Content", "ContentItem"));
			Assert.Equal(1, site.GetGroupID("Content", "LanraZoAdmin"));

			LanraZoTypeConfig type = site.GetLanraZoModuleConfig(0).GetLanraZoTypeConfig(1);
			Assert.Equal("Page: ", type.PageTitle);
			Assert.True(type.IsMainRightContainerEmpty);
			Assert.False(type.IsMainMiddleContainerEmpty);
			Assert.True(site.GetLanraZoModuleConfig(100).GetLanraZoTypeConfig(1).BlockInheritance);

			LanraZoControlConfig baseItem = (LanraZoControlConfig)type.MainMiddleControlList[0];
			LanraZoControlConfig links = (LanraZoControlConfig)type.MainMiddleControlList[1];
			Assert.Equal(MediaType.Print, baseItem.Media);
			// A control with no media attribute gets MediaType.All.
			Assert.Equal(MediaType.All, links.Media);
			Assert.Equal("3", baseItem.Settings["MaxVisibleNewsItems"]);
			// A setting with child markup yields its inner XML, and the b element comes back
			// without its xmlns declaration.
			Assert.Equal("<b>bold</b>", baseItem.Settings["Template"]);
		}

		[Fact]
		public void LookupsOfWhatIsNotThereThrow()
		{
			LanraZoSiteConfig site = LoadSiteConfig(SITE_CONFIG);

			// Each lookup of an absent module id, module name, type name, group or type id throws
			// ApplicationException. The group lookup fails because the Error module declares no
			// group.
			Assert.Throws<ApplicationException>(() => site.GetLanraZoModuleConfig(5));
			Assert.Throws<ApplicationException>(() => site.GetModuleID("Survey"));
			Assert.Throws<ApplicationException>(() => site.GetTypeID("Content", "EditItem"));
			Assert.Throws<ApplicationException>(() => site.GetGroupID("Error", "LanraZoAdmin"));
			Assert.Throws<ApplicationException>(() => site.GetLanraZoModuleConfig(100).GetLanraZoTypeConfig(0));
		}

		[Fact]
		public void MalformedTypesAreRefused()
		{
			// An unknown container element such as middle is refused with ApplicationException. A
			// blockinheritance value of '1' gives FormatException.
			Assert.Throws<ApplicationException>(() => new LanraZoTypeConfig(Element("<type typeid='1'><middle /></type>")));
			Assert.Throws<FormatException>(() => new LanraZoTypeConfig(Element("<type typeid='1' blockinheritance='1' />")));
			// Comments inside a type, a container and a control are skipped, leaving exactly one
			// control.
			Assert.Single(new LanraZoTypeConfig(Element("<type typeid='1'><!-- note --><mainmiddle><!-- note --><control controlname='a' controlfile='a.ascx'><!-- note --></control></mainmiddle></type>")).MainMiddleControlList);
			// An element without typeid, such as default, reports int.MinValue.
			Assert.Equal(int.MinValue, new LanraZoTypeConfig(Element("<default />")).TypeID);
		}

		[Fact]
		public void TheRootIsTheDocumentElementAndCommentsAreSkipped()
		{
			// A bare root loads with no XML declaration. Comments before the root and inside site
			// and module are ignored, so the module list has one entry.
			Assert.Equal("a", LoadSiteConfig("<site siteid='1' sitename='a' sitetitle='b' />").SiteName);
			Assert.Single(LoadSiteConfig("<?xml version='1.0'?><!-- note --><site siteid='1' sitename='a' sitetitle='b'><!-- note --><module moduleid='0' modulename='Content'><!-- note --></module></site>").ModuleList);
		}
	}
}
