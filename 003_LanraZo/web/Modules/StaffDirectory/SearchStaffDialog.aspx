<%@ Page Language="C#" Inherits="LanraZo.Modules.StaffDirectory.SearchStaffDialog" %>
<!DOCTYPE html>
<html>
<head><title>Find a person</title></head>
<body>
<form id="SearchStaffDialogForm" runat="server">
<input type="hidden" id="JavaScriptFunctionValue" runat="server" />
<input type="hidden" id="ReturnSingleResultAutomaticallyHiddenValue" runat="server" />
<input type="hidden" id="ScriptToGetSearchResultsHiddenValue" runat="server" />
<p><asp:TextBox id="SearchInputTextBox" runat="server" /> <lz:CachedDropDownList id="DivisionDropDownList" runat="server" BlankOptionText="Any division" /> <asp:Button id="SearchButton" runat="server" Text="Find" /></p>
<asp:PlaceHolder id="NoUsersPlaceHolder" runat="server" Visible="false"><p>No one matches.</p></asp:PlaceHolder>
<table><asp:Repeater id="SearchResultsRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><a href="#" onclick="window.opener[document.getElementById('JavaScriptFunctionValue').value](<%# Eval("UserID") %>, '<%# Eval("FirstName") + " " + Eval("LastName") %>', '<%# Eval("UserName") %>'); window.close(); return false;"><%# Eval("LastName") %>, <%# Eval("FirstName") %></a></td><td><%# Eval("DivisionName") %></td><td><%# GetPhoneNumber(Container.DataItem) %></td></tr></ItemTemplate></asp:Repeater></table>
</form>
</body>
</html>
