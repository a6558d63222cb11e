<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.ExternalItem" %>
<h1><%= LanraZoItem.Title %></h1>
<asp:PlaceHolder id="EmbedPlaceHolder" runat="server"><div class="content"><%= Content %></div></asp:PlaceHolder>
<asp:PlaceHolder id="RedirectPlaceHolder" runat="server"><p>Visitors are sent on to <a href="<%= Url %>"><%= Url %></a>.</p></asp:PlaceHolder>
