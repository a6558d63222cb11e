<%@ Control Language="C#" Inherits="LanraZo.Modules.StaffDirectory.ViewStaff" %>
<h1><%= FirstName + " " + LastName %></h1>
<p class="division"><%= Division %></p>
<asp:PlaceHolder id="UserNamePlaceHolder" runat="server"><p>User name: <%= UserName %></p></asp:PlaceHolder>
<ul class="jobs"><asp:Repeater id="JobRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><%# Eval("Name") %></li></ItemTemplate></asp:Repeater></ul>
<ul class="orgUnits"><asp:Repeater id="OrgUnitRepeter" runat="server" EnableViewState="false"><ItemTemplate><li><%# Eval("Name") %></li></ItemTemplate></asp:Repeater></ul>
<ul class="locations"><asp:Repeater id="LocationRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><%# Eval("Name") %>, <%# Eval("StreetAddress") %>, <%# Eval("City") %> <%# Eval("ZipCode") %></li></ItemTemplate></asp:Repeater></ul>
<ul class="phones"><asp:Repeater id="PhoneNumberRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><%# ConvertPhoneNumber(Container.DataItem) %> <%# Eval("PhoneType") %></li></ItemTemplate></asp:Repeater></ul>
<asp:PlaceHolder id="CommentsPlaceHolder" runat="server"><p class="comments"><%= Comments %></p></asp:PlaceHolder>
<asp:PlaceHolder id="LanraZoAdminPlaceHolder" runat="server"><h2>Authorities</h2>
<ul class="authorities"><asp:Repeater id="AuthoritiesRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# Eval("Title") %></a>: <%# Eval("Authority") %></li></ItemTemplate></asp:Repeater></ul>
<h2>Groups</h2><ul class="groups"><asp:Repeater id="GroupRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><%# Eval("Name") %></li></ItemTemplate></asp:Repeater></ul></asp:PlaceHolder>
<p><a href="page.aspx?module=4&amp;type=2&amp;item=<%= LanraZoPage.ItemID %>&amp;UserID=<%= UserID %>">Edit</a> | <a href="page.aspx?module=4&amp;type=4&amp;item=<%= LanraZoPage.ItemID %>&amp;UserID=<%= UserID %>">Change division</a></p>
