<%@ Page Language="C#" Inherits="LanraZo.Modules.StaffDirectory.SearchLocationCode" %>
<!DOCTYPE html>
<html>
<head><title>Find a location code</title></head>
<body>
<form id="SearchLocationCodeForm" runat="server">
<input type="hidden" id="JavaScriptFunctionHiddenValue" runat="server" />
<p><asp:DropDownList id="SearchByDropDownList" runat="server"><asp:ListItem Value="LocationName">Location</asp:ListItem><asp:ListItem Value="LocationCode">Location code</asp:ListItem><asp:ListItem Value="Coordinator">Coordinator</asp:ListItem></asp:DropDownList>
<asp:TextBox id="SearchForTextBox" runat="server" /> <asp:Button id="SearchButton" runat="server" Text="Find" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" OnClientClick="window.close(); return false;" /></p>
<asp:PlaceHolder id="NoMatchesPlaceHolder" runat="server" Visible="false"><p>No location code matches.</p></asp:PlaceHolder>
<table><asp:Repeater id="SearchResultsRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><a href="#" onclick="window.opener[document.getElementById('JavaScriptFunctionHiddenValue').value]('<%# Eval("LocationCode") %>', <%# Eval("LocationID") %>, '<%# Eval("LocationName") %>'); window.close(); return false;"><%# Eval("LocationCode") %></a></td><td><%# Eval("Description") %></td><td><%# Eval("LocationName") %>, <%# Eval("City") %></td><td><%# Eval("CoordinatorName") %></td></tr></ItemTemplate></asp:Repeater></table>
</form>
</body>
</html>
