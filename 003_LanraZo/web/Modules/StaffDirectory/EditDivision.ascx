<%@ Control Language="C#" Inherits="LanraZo.Modules.StaffDirectory.EditDivision" %>
<h1>Divisions</h1>
<asp:PlaceHolder id="NotAuthorizedToEditPlaceHolder" runat="server"><p class="error">Only staff directory administrators edit divisions.</p></asp:PlaceHolder>
<asp:PlaceHolder id="AuthorizedToEditPlaceHolder" runat="server">
<asp:PlaceHolder id="CannotDeleteDivision" runat="server" Visible="false" EnableViewState="false"><p class="error">The division <%= DivisionToDelete %> still has people or places and was not deleted.</p></asp:PlaceHolder>
<asp:PlaceHolder id="CannotAddDivision" runat="server" Visible="false" EnableViewState="false"><p class="error">That division ID is already in use.</p></asp:PlaceHolder>
<table><asp:Repeater id="DivisionRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><%# Eval("DivisionID") %><input type="hidden" name="DivisionID<%# Container.ItemIndex %>" value="<%# Eval("DivisionID") %>" /></td>
<td><input type="text" name="Name<%# Container.ItemIndex %>" value="<%# Eval("Name") %>" /><input type="hidden" name="OriginalName<%# Container.ItemIndex %>" value="<%# Eval("OriginalName") %>" /></td>
<td><input type="text" size="2" name="DefaultAuthority<%# Container.ItemIndex %>" value="<%# Eval("DefaultAuthority") %>" /><input type="hidden" name="OriginalDefaultAuthority<%# Container.ItemIndex %>" value="<%# Eval("OriginalDefaultAuthority") %>" /></td>
<td><input type="submit" name="Save<%# Container.ItemIndex %>" value="Save" /> <input type="submit" name="Delete<%# Container.ItemIndex %>" value="Delete" /></td></tr></ItemTemplate></asp:Repeater></table>
<h2>Add a division</h2>
<p><label>ID <asp:TextBox id="DivisionIDTextBox" runat="server" /></label> <label>Name <asp:TextBox id="DivisionNameTextBox" runat="server" /></label>
<label>Default authority <asp:DropDownList id="DefaultAuthorityDropDownList" runat="server"><asp:ListItem Value="0">0</asp:ListItem><asp:ListItem Value="1" Selected="true">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem></asp:DropDownList></label>
<asp:Button id="AddDivisionButton" runat="server" Text="Add" /></p>
<p><a href="page.aspx?module=4&amp;type=3&amp;item=<%= LanraZoPage.ItemID %>">Add a person</a> | <a href="page.aspx?module=4&amp;type=7&amp;item=<%= LanraZoPage.ItemID %>">Add a job title</a> | <a href="page.aspx?module=4&amp;type=8&amp;item=<%= LanraZoPage.ItemID %>">Add a location</a> | <a href="page.aspx?module=4&amp;type=9&amp;item=<%= LanraZoPage.ItemID %>">Add an org unit</a></p>
</asp:PlaceHolder>
