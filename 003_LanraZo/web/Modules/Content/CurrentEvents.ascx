<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.CurrentEvents" %>
<div class="currentEvents"><h2>This week's events</h2>
<asp:Repeater id="EventRepeater" runat="server" EnableViewState="false"><ItemTemplate><h3><%# GetDayHeader() %></h3>
<asp:Repeater runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><p><a href="page.aspx?item=<%# GetEventItemAttribute(Container.DataItem, "ItemID") %>"><%# GetEventItemAttribute(Container.DataItem, "Title") %></a><%# GetEventItemAttribute(Container.DataItem, "InactiveIcon") %><%# GetEventItemAttribute(Container.DataItem, "RestrictedIcon") %>
<%# GetEventItemAttribute(Container.DataItem, "EventDates") %>, <%# GetEventItemAttribute(Container.DataItem, "Location") %> (<%# GetEventItemAttribute(Container.DataItem, "Division") %>)<br />
<%# GetEventItemAttribute(Container.DataItem, "Summary") %> <%# GetEventItemAttribute(Container.DataItem, "ContactInformation") %></p></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater>
</div>
