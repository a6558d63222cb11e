<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.UtilityLinks" %>
<p class="utilityLinks"><a href="page.aspx?<%= QueryString %>&amp;media=print">Print</a> | <a href="page.aspx?<%= QueryString %>&amp;media=file">Save as file</a> |
<lz:HideFromLoggedInUsers runat="server"><a href="page.aspx?module=1&amp;type=0&amp;item=<%= LanraZoPage.ItemID %>">Log in</a></lz:HideFromLoggedInUsers>
<lz:ShowToAuthorityLevel runat="server" AuthorityLevel="3"><a href="page.aspx?module=1&amp;type=6&amp;item=<%= LanraZoPage.ItemID %>">Authorities</a> |</lz:ShowToAuthorityLevel>
<lz:ShowToLoggedInUsers runat="server"><%= LanraZoUser.FirstName + " " + LanraZoUser.LastName %> <a href="page.aspx?module=1&amp;type=0&amp;item=<%= LanraZoPage.ItemID %>&amp;Logout=true">Log out</a></lz:ShowToLoggedInUsers></p>
