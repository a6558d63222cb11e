<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.Features" %>
<div class="features"><asp:Repeater id="FeaturesRepeater" runat="server" EnableViewState="false"><ItemTemplate><div class="feature"><h2><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# Eval("Title") %></a></h2><%# Eval("Content") %></div></ItemTemplate></asp:Repeater></div>
