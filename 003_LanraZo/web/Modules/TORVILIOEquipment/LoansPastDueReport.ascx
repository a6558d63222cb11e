<%@ Control Language="C#" Inherits="LanraZo.Modules.TORVILIOEquipment.LoansPastDueReport" %>
<h1>Loans past due</h1>
<asp:PlaceHolder id="NoLoansPastDuePlaceHolder" runat="server" Visible="false"><p>No loan is past due.</p></asp:PlaceHolder>
<table class="loans"><asp:Repeater id="LoansPastDueRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><a href="page.aspx?module=6&amp;type=2&amp;item=<%= LanraZoPage.ItemID %>&amp;TransactionID=<%# Eval("TransactionID") %>"><%# Eval("TagNumber") %></a></td><td><%# Eval("Manufacturer") %> <%# Eval("Model") %></td><td><%# Eval("AssigneeName") %></td><td>due <%# Eval("DueDate", "{0:d}") %></td></tr></ItemTemplate></asp:Repeater></table>
