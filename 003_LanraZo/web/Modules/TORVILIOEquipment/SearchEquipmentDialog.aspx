<%@ Page Language="C#" Inherits="LanraZo.Modules.TORVILIOEquipment.SearchEquipmentDialog" %>
<!DOCTYPE html>
<html>
<head><title>Find equipment</title></head>
<body>
<form id="SearchEquipmentDialogForm" runat="server">
<asp:PlaceHolder id="NoLocationCodePlaceHolder" runat="server"><p>Any location.</p></asp:PlaceHolder>
<p><asp:DropDownList id="SearchByDropDownList" runat="server"><asp:ListItem Value="TagNumber">Tag number</asp:ListItem><asp:ListItem Value="SerialNumber">Serial number</asp:ListItem><asp:ListItem Value="Model">Model</asp:ListItem><asp:ListItem Value="Manufacturer">Manufacturer</asp:ListItem></asp:DropDownList>
<asp:TextBox id="SearchForTextBox" runat="server" /> <asp:Button id="SearchButton" runat="server" Text="Find" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" OnClientClick="window.close(); return false;" /></p>
<asp:PlaceHolder id="NoMatchesPlaceHolder" runat="server" Visible="false"><p>No equipment matches. <a href="../../page.aspx?module=6&amp;type=1&amp;media=dialog&amp;TagNumber=<%= Server.UrlEncode(SearchForTextBox.Text) %>">Add equipment</a></p></asp:PlaceHolder>
<table id="SearchResults"><asp:Repeater id="SearchResultsRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><%# GetTagNumber(Container.DataItem) %></td><td><%# Eval("Manufacturer") %></td><td><%# Eval("Model") %></td><td><%# Eval("LocationName") %></td></tr></ItemTemplate></asp:Repeater></table>
<script>var links = document.getElementById('SearchResults').getElementsByTagName('a');
for (var i = 0; i < links.length; i++) links[i].onclick = function () { var cells = this.parentNode.parentNode.cells; window.opener.addEquipment(this.id.substring('Equipment'.length), this.textContent, cells[1].textContent, cells[2].textContent); window.close(); return false; };</script>
</form>
</body>
</html>
