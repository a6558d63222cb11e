<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.EventsSideBar" %>
<div class="eventsSideBar"><h2>Events <%= LanraZoPage.DisplayDate.ToString("MMMM yyyy") %></h2>
<table class="calendar"><tr><th>S</th><th>M</th><th>T</th><th>W</th><th>T</th><th>F</th><th>S</th></tr>
<asp:Repeater id="CalendarRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><asp:Repeater runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><td><a href="page.aspx?item=<%# CalendarToUse %>&amp;date=<%# ((DateTime)Container.DataItem).ToShortDateString() %>"><%# ((DateTime)Container.DataItem).Day %></a></td></ItemTemplate></asp:Repeater></tr></ItemTemplate></asp:Repeater>
</table>
<asp:Repeater id="EventsRepeater" runat="server" EnableViewState="false"><ItemTemplate><p><%# GetEventDates(Container.DataItem) %> <a href="page.aspx?item=<%# Eval("ItemID") %>"><%# Eval("Title") %></a></p></ItemTemplate></asp:Repeater>
</div>
