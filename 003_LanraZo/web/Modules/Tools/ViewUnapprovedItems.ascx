<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.ViewUnapprovedItems" %>
<h1>Pages waiting for approval</h1>
<asp:PlaceHolder id="NoItemsToApprovePlaceHolder" runat="server"><p>No page waits for your approval.</p></asp:PlaceHolder>
<asp:Repeater id="ItemsToApproveRepeater" runat="server" EnableViewState="false"><ItemTemplate><h2><%# ShowData(Container.DataItem, "Heading") %></h2>
<table><asp:Repeater runat="server" DataSource='<%# ShowData(Container.DataItem, "ItemsToApprove") %>'><ItemTemplate><tr><td><a href="page.aspx?item=<%# ShowData(Container.DataItem, "ItemID") %>"><%# ShowData(Container.DataItem, "Title") %></a></td><td><%# ShowData(Container.DataItem, "PostDate") %></td><td><%# ShowData(Container.DataItem, "ApprovalType") %></td><td><%# ShowData(Container.DataItem, "Status") %></td><td><%# GetUserLink(Container.DataItem) %></td></tr></ItemTemplate></asp:Repeater></table></ItemTemplate></asp:Repeater>
