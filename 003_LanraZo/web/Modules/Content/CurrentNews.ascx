<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.CurrentNews" %>
<div class="currentNews"><h2>This week's news</h2>
<asp:Repeater id="CurrentNewsRepeater" runat="server" EnableViewState="false"><ItemTemplate><h3><%# GetDayHeader() %></h3>
<asp:Repeater runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><p><a href="page.aspx?item=<%# GetNewsItemAttribute(Container.DataItem, "ItemID") %>"><%# GetNewsItemAttribute(Container.DataItem, "Title") %></a><%# GetNewsItemAttribute(Container.DataItem, "InactiveIcon") %><%# GetNewsItemAttribute(Container.DataItem, "RestrictedIcon") %> <%# GetNewsItemAttribute(Container.DataItem, "Summary") %></p></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater>
</div>
