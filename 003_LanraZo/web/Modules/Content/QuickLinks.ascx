<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.QuickLinks" %>
<div class="quickLinks"><h2>Quick links</h2>
<ul><asp:Repeater id="QuickLinkRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><a href="<%# Eval("Url") %>"><%# Eval("Title") %></a><asp:PlaceHolder id="ShowEditQuickLinkPlaceHolder" runat="server"> <a href="page.aspx?module=2&amp;type=0&amp;item=<%# Eval("ItemID") %>">edit</a></asp:PlaceHolder></li></ItemTemplate></asp:Repeater></ul>
</div>
