<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.NewsSideBar" %>
<div class="newsSideBar"><h2>News</h2>
<asp:Repeater id="NewsRepeater" runat="server" EnableViewState="false"><ItemTemplate><p><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# Eval("Title") %></a><%# LanraZoPage.GetSmallInactiveImg(Convert.ToBoolean(Eval("Inactive"))) %> <%# Eval("PostDate", "{0:d}") %></p></ItemTemplate></asp:Repeater>
<p><% if (ShowNextNewsLink) { %><a href="page.aspx?item=<%= LanraZoPage.ItemID %>&amp;newssidebar=<%= NewsSideBarToUse %>&amp;postdate=<%= Server.UrlEncode(FirstNewsItemPostDate.ToString()) %>&amp;approval=<%= FirstNewsItemApprovalLevel %>&amp;newsitemid=<%= FirstNewsItemItemID %>&amp;getpreviousnews=false">Newer news</a> <% } %>
<% if (ShowPreviousNewsLink) { %><a href="page.aspx?item=<%= LanraZoPage.ItemID %>&amp;newssidebar=<%= NewsSideBarToUse %>&amp;postdate=<%= Server.UrlEncode(LastNewsItemPostDate.ToString()) %>&amp;approval=<%= LastNewsItemApprovalLevel %>&amp;newsitemid=<%= LastNewsItemItemID %>&amp;getpreviousnews=true">Older news</a><% } %></p>
</div>
