<%@ Control Language="C#" Inherits="LanraZo.Modules.Editor.CreateDraft" %>
<h1>Edit <%= LanraZoItem.Title %></h1>
<asp:PlaceHolder id="ItemAlreadyHasDraftPlaceHolder" runat="server" Visible="false"><p>This page already has a draft: <a href="page.aspx?module=2&amp;type=1&amp;item=<%= LanraZoItem.ItemID %>">see the draft</a>.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemIsLockedPlaceHolder" runat="server" Visible="false"><p class="error">This page is locked by <%= FirstName + " " + LastName %> until <%= ExpirationDate %>.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemIsNotApprovedPlaceHolder" runat="server" Visible="false"><p class="error">This page is waiting for approval; a draft can be made once it is approved.</p></asp:PlaceHolder>
