<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.EmptyControl" %>
<lz:ShowToAuthorityLevel runat="server" AuthorityLevel="2"><p class="toolBar">
<a href="page.aspx?module=2&amp;type=0&amp;item=<%= LanraZoPage.ItemID %>">Edit</a> |
<a href="page.aspx?module=3&amp;type=11&amp;item=<%= LanraZoPage.ItemID %>">History</a> |
<a href="page.aspx?module=3&amp;type=6&amp;item=<%= LanraZoPage.ItemID %>">Whole branch</a>
<lz:ShowToAuthorityLevel runat="server" AuthorityLevel="3"> | <a href="page.aspx?module=3&amp;type=1&amp;item=<%= LanraZoPage.ItemID %>">Order pages</a> |
<a href="page.aspx?module=3&amp;type=4&amp;item=<%= LanraZoPage.ItemID %>">Move</a> |
<a href="page.aspx?module=3&amp;type=5&amp;item=<%= LanraZoPage.ItemID %>">Copy</a> |
<a href="page.aspx?module=3&amp;type=14&amp;item=<%= LanraZoPage.ItemID %>">Share</a> |
<a href="page.aspx?module=3&amp;type=7&amp;item=<%= LanraZoPage.ItemID %>">To approve</a> |
<a href="page.aspx?module=3&amp;type=8&amp;item=<%= LanraZoPage.ItemID %>">Approve or restrict branch</a> |
<a href="page.aspx?module=3&amp;type=12&amp;item=<%= LanraZoPage.ItemID %>">Expiring</a></lz:ShowToAuthorityLevel>
<lz:ShowToAuthorityLevel runat="server" AuthorityLevel="5"> | <a href="page.aspx?module=3&amp;type=2&amp;item=<%= LanraZoPage.ItemID %>">Sections</a> |
<a href="page.aspx?module=3&amp;type=3&amp;item=<%= LanraZoPage.ItemID %>">Deleted pages</a> |
<a href="page.aspx?module=3&amp;type=13&amp;item=<%= LanraZoPage.ItemID %>">Orphans</a> |
<a href="page.aspx?module=3&amp;type=15&amp;item=<%= LanraZoPage.ItemID %>">Current editors</a></lz:ShowToAuthorityLevel></p></lz:ShowToAuthorityLevel>
