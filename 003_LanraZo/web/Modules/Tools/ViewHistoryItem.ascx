<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.ViewHistoryItem" %>
<p>The version saved <%= SaveDate %></p>
<asp:PlaceHolder id="RollbackItemPlaceHolder" runat="server"><p><a href="page.aspx?module=3&amp;type=9&amp;item=<%= LanraZoItem.ItemID %>&amp;ItemHistoryID=<%= Request.QueryString["ItemHistoryID"] %>">Roll the page back to this version</a></p></asp:PlaceHolder>
<h1><%= Title %></h1>
<div class="content"><%= Content %></div>
