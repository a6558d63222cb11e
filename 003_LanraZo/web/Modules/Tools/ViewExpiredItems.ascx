<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.ViewExpiredItems" %>
<h1>Pages that expire</h1>
<p><label>From <asp:TextBox id="StartDateTextBox" runat="server" /></label> <label>to <asp:TextBox id="EndDateTextBox" runat="server" /></label> <asp:Button id="RunReportButton" runat="server" Text="Show" /></p>
<asp:PlaceHolder id="SearchResultsPlaceHolder" runat="server"><asp:PlaceHolder id="NoMatchesPlaceHolder" runat="server"><p>No page expires then.</p></asp:PlaceHolder>
<table><asp:Repeater id="SearchResultsRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# Eval("Title") %></a></td><td><%# Eval("ExpireDate", "{0:d}") %></td></tr></ItemTemplate></asp:Repeater></table></asp:PlaceHolder>
