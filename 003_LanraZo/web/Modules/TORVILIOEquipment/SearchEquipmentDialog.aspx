<%@ Page Language="C#" Inherits="LanraZo.Modules.TORVILIOEquipment.SearchEquipmentDialog" %>
<!DOCTYPE html>
<html>
<head><title>Find equipment</title></head>
<body>
<form id="SearchEquipmentDialogForm" runat="server">
<asp:PlaceHolder id="NoLocationCodePlaceHolder" runat="server"><p>Any location.</p></asp:PlaceHolder>
<p><asp:DropDownList id="SearchByDropDownList" runat="server"><asp:ListItem Value="TagNumber">Tag number</asp:ListItem><asp:ListItem Value="SerialNumber">Serial number</asp:ListItem><asp:ListItem Value="Model">Model</asp:ListItem><asp:ListItem Value="Manufacturer">Manufacturer</asp:ListItem></asp:DropDownList>
<asp:TextBox id="SearchForTextBox" runat="server" /> <asp:Button id="SearchButton" runat="server" Text="Find" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" OnClientClick="window.close(); return false;" /></p>
<asp:PlaceHolder id="NoMatchesPlaceHolder" runat="server" Visible="false"><p>No equipment matches.</p></asp:PlaceHolder>
<table><asp:Repeater id="SearchResultsRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><%# GetTagNumber(Container.DataItem) %></td><td><%# Eval("Manufacturer") %> <%# Eval("Model") %></td><td><%# Eval("LocationName") %></td></tr></ItemTemplate></asp:Repeater></table>
</form>
</body>
</html>
