<%@ Control Language="C#" Inherits="LanraZo.Modules.User.EditItemUserAuthority" %>
<h1>Authorities over <%= LanraZoItem.Title %></h1>
<lz:HideFromAuthorityLevel runat="server" AuthorityLevel="3"><p class="error">You need Approve authority over this page to see who may work on it.</p></lz:HideFromAuthorityLevel>
<asp:PlaceHolder id="AuthoritiesAssignedToThisPagePlaceHolder" runat="server" Visible="false"><h2>Given on this page</h2>
<table><asp:Repeater id="AuthoritiesAssignedToThisPageRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><%# Server.HtmlEncode(Eval("FirstName") + " " + Eval("LastName") + " (" + Eval("UserName") + ")") %></td><td><%# GetEditableAuthorityHTML(Container.DataItem) %></td></tr></ItemTemplate></asp:Repeater></table>
<p><asp:Button id="SaveButton" runat="server" Text="Save authorities" /></p></asp:PlaceHolder>
<asp:PlaceHolder id="NooneAssignedToPagePlaceHolder" runat="server" Visible="false"><p>No one is given authority on this page.</p></asp:PlaceHolder>
<asp:PlaceHolder id="InheritedAuthoritiesPlaceHolder" runat="server" Visible="false"><h2>Inherited from above</h2>
<ul><asp:Repeater id="InheritedAuthoritiesRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><%# Server.HtmlEncode(Eval("FirstName") + " " + Eval("LastName")) %>: <%# Authorities[Convert.ToInt32(Eval("AuthorityTypeID"))] %> from <a href="page.aspx?item=<%# Eval("ItemID") %>"><%# Eval("Title") %></a></li></ItemTemplate></asp:Repeater></ul></asp:PlaceHolder>
<lz:ShowToAuthorityLevel runat="server" AuthorityLevel="3"><h2>Give a user authority</h2>
<p><label>User ID <input type="text" id="AddAuthorityUserID" size="5" /></label>
<asp:DropDownList id="AuthorityDropDownList" runat="server"><asp:ListItem Value="1">View</asp:ListItem><asp:ListItem Value="2">Edit</asp:ListItem><asp:ListItem Value="3">Approve</asp:ListItem><asp:ListItem Value="4">Owner</asp:ListItem><asp:ListItem Value="5">Administrator</asp:ListItem></asp:DropDownList>
<input type="button" value="Add" onclick="var r = new XMLHttpRequest(); r.open('POST', 'Modules/User/AddUserAuthority.aspx', false); r.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded'); r.send('UserID=' + document.getElementById('AddAuthorityUserID').value + '&amp;ItemID=<%= LanraZoItem.ItemID %>&amp;ApprovingUserID=<%= LanraZoUser.UserID %>&amp;Authority=' + document.getElementById('<%= AuthorityDropDownList.ClientID %>').value); location.reload();" /></p></lz:ShowToAuthorityLevel>
<h2>Groups of the <%= ModuleName %> module</h2>
<asp:PlaceHolder id="NoGroupsExistForModulePlaceHolder" runat="server"><p>The module has no groups.</p></asp:PlaceHolder>
<ul><asp:Repeater id="GroupsForModuleRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><a href="page.aspx?module=1&amp;type=5&amp;item=<%= LanraZoItem.ItemID %>&amp;GroupID=<%# Eval("GroupID") %>"><%# Eval("GroupName") %></a></li></ItemTemplate></asp:Repeater></ul>
<p>Other modules: <asp:Repeater id="OtherModulesRepeater" runat="server" EnableViewState="false"><ItemTemplate><a href="page.aspx?module=<%= LanraZoPage.ModuleID %>&amp;type=<%= LanraZoPage.TypeID %>&amp;item=<%= LanraZoItem.ItemID %>&amp;ModuleID=<%# Eval("ModuleID") %>"><%# Eval("ModuleName") %></a> </ItemTemplate></asp:Repeater></p>
