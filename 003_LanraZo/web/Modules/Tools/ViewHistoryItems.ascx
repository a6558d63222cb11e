<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.ViewHistoryItems" %>
<h1>Versions of <%= LanraZoItem.Title %></h1>
<asp:PlaceHolder id="NoResultsPlaceHolder" runat="server" Visible="false"><p>This page has no saved versions.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ResultsPlaceHolder" runat="server" Visible="false"><p>Last saved by <%= LastSavedFirstName + " " + LastSavedLastName %>.</p>
<table><asp:Repeater id="ResultsRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><%# Eval("ItemHistoryCount") %></td><td><a href="page.aspx?module=3&amp;type=10&amp;item=<%= LanraZoItem.ItemID %>&amp;ItemHistoryID=<%# Eval("ItemHistoryID") %>"><%# Eval("SaveDate") %></a></td><td><%# Eval("FirstName") %> <%# Eval("LastName") %></td></tr></ItemTemplate></asp:Repeater></table></asp:PlaceHolder>
