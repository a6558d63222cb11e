<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.RestoreDeletedItem" %>
<h1>Deleted pages</h1>
<p><label>Title <asp:TextBox id="TitleTextBox" runat="server" /></label> <asp:Button id="RunReportButton" runat="server" Text="Find" /></p>
<asp:PlaceHolder id="SearchResultsPlaceHolder" runat="server">
<asp:PlaceHolder id="NoMatchesPlaceHolder" runat="server"><p>No deleted page has that title.</p></asp:PlaceHolder>
<table><asp:Repeater id="SearchResultsRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><%# Eval("Title") %></td><td><%# Eval("SaveDate") %></td>
<td><input type="hidden" name="ItemID<%# Container.ItemIndex %>" value="<%# Eval("ItemID") %>" /><input type="hidden" name="ItemHistoryID<%# Container.ItemIndex %>" value="<%# Eval("ItemHistoryID") %>" /><input type="submit" name="Restore<%# Container.ItemIndex %>" value="Restore" /></td></tr></ItemTemplate></asp:Repeater></table>
</asp:PlaceHolder>
