<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.BreadcrumbMenu" %>
<div class="breadcrumbMenu">
<p class="breadcrumb"><asp:Repeater id="BreadCrumbRepeater" runat="server" EnableViewState="false"><ItemTemplate><%# IsFirstBreadCrumbItem() ? "" : " &gt; " %><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# Eval("Title") %></a></ItemTemplate></asp:Repeater><asp:PlaceHolder id="ShowItemInBreadCrumbPlaceHolder" runat="server" EnableViewState="false"> &gt; <%= LanraZoItem.Title %></asp:PlaceHolder></p>
<ul class="menu"><asp:Repeater id="MenuRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# GetLinkText(Container.DataItem) %></a></li></ItemTemplate></asp:Repeater></ul>
<asp:Repeater id="ChildMenusRepeater" runat="server" EnableViewState="false"><ItemTemplate><div class="childMenu"><h3><a href="page.aspx?item=<%# Eval("Header.ItemID") %>"><%# GetLinkText(Eval("Header")) %></a></h3>
<ul><asp:Repeater runat="server" DataSource='<%# GetChildMenuItems(Container.DataItem) %>' OnDataBinding="ChildMenuRepeater_DataBinding"><ItemTemplate><li><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# GetLinkText(Container.DataItem) %></a></li></ItemTemplate></asp:Repeater></ul></div></ItemTemplate></asp:Repeater>
</div>
