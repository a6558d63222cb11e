<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.Breadcrumb" %>
<div class="breadcrumb"><asp:Repeater id="BreadcrumbRepeater" runat="server" EnableViewState="false"><ItemTemplate><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# Eval("Title") %></a> &gt; </ItemTemplate></asp:Repeater><%= LanraZoItem.Title %></div>
