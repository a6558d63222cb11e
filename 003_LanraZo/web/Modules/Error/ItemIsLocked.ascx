<%@ Control Language="C#" Inherits="LanraZo.Modules.Error.ItemIsLocked" %>
<h1>Page locked</h1>
<p>This page is being edited<asp:PlaceHolder id="UserPlaceHolder" runat="server"> by <%= FirstName + " " + LastName %></asp:PlaceHolder><asp:PlaceHolder id="ExpirationDatePlaceHolder" runat="server"> until <%= ExpirationDate %></asp:PlaceHolder>.</p>
