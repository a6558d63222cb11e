<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.ViewCurrentEditors" %>
<h1>Current editors</h1>
<asp:PlaceHolder id="NoPagesAreBeingEditedPlaceHolder" runat="server" Visible="false"><p>No page is being edited.</p></asp:PlaceHolder>
<table><asp:Repeater id="CurrentEditorsRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# Eval("Title") %></a></td><td><%# Eval("FirstName") %> <%# Eval("LastName") %></td><td><%# Eval("ExpirationDate") %></td></tr></ItemTemplate></asp:Repeater></table>
<p><asp:Button id="ToggleEditingButton" runat="server" /></p>
