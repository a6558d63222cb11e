<%@ Control Language="C#" Inherits="LanraZo.Modules.Editor.ViewDraft" %>
<asp:PlaceHolder id="NoDraftPlaceHolder" runat="server" Visible="false"><p>This page has no draft.</p></asp:PlaceHolder>
<h1><%= DraftTitle %></h1>
<div class="content"><%= DraftContent %></div>
