<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.Links" %>
<ul class="links"><asp:Repeater id="LinksRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# GetLinkText(Container.DataItem) %></a> <%# GetLinkSummary(Container.DataItem) %></li></ItemTemplate></asp:Repeater></ul>
