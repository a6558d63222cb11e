<%@ Control Language="C#" Inherits="LanraZo.Modules.DRSMISRequest.OutstandingMISRequestsReport" %>
<h1>Outstanding system requests</h1>
<asp:PlaceHolder id="NoRequestsPlaceHolder" runat="server" Visible="false"><p>No system request is outstanding.</p></asp:PlaceHolder>
<table class="requests"><asp:Repeater id="RequestRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><a href="page.aspx?module=7&amp;type=4&amp;item=<%# LanraZoPage.ItemID %>&amp;RequestID=<%# Eval("SystemRequestID") %>"><%# Eval("SystemRequestID") %></a></td><td><%# Eval("Status") %></td><td><%# Eval("RequestTitle") %></td><td><%# Eval("RequesterName") %></td><td><%# Eval("Priority") %></td><td>submitted <%# Eval("SubmitDate", "{0:d}") %></td></tr></ItemTemplate></asp:Repeater></table>
