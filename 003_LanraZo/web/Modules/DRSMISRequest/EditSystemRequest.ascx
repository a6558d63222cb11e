<%@ Control Language="C#" Inherits="LanraZo.Modules.DRSMISRequest.EditSystemRequest" %>
<h1><%= Header %></h1>
<input type="hidden" id="RequestIDHiddenValue" runat="server" /><input type="hidden" id="SubmitDateHiddenValue" runat="server" /><input type="hidden" id="ShouldPrintRequestHiddenValue" runat="server" />
<script type="text/javascript">
function SetSystemRequestPerson(role, userID, name) { document.getElementById('<%= ClientID %>_' + role + 'IDHiddenValue').value = userID; document.getElementById('<%= ClientID %>_' + role + 'TextBox').value = name; }
function SetSystemRequestRequester(userID, name) { SetSystemRequestPerson('Requester', userID, name); }
function SetSystemRequestContact(userID, name) { SetSystemRequestPerson('Contact', userID, name); }
</script>
<table>
<tr><td>Status</td><td><asp:TextBox id="RequestStatusTextBox" runat="server" CssClass="readonly" /> Entered <asp:TextBox id="EntryDateTextBox" runat="server" CssClass="readonly" /> Submitted <asp:TextBox id="SubmitDateTextBox" runat="server" CssClass="readonly" /> Approved <asp:TextBox id="ApprovedDateTextBox" runat="server" /></td></tr>
<tr><td>Requester</td><td><input type="hidden" id="RequesterIDHiddenValue" runat="server" /><asp:TextBox id="RequesterTextBox" runat="server" />
	<asp:PlaceHolder id="RequesterLookupPlaceHolder" runat="server"><a href="Modules/StaffDirectory/SearchStaffDialog.aspx?scriptToRun=SetSystemRequestRequester" target="_blank" rel="opener">Find</a></asp:PlaceHolder></td></tr>
<tr><td>Contact</td><td><input type="hidden" id="ContactIDHiddenValue" runat="server" /><asp:TextBox id="ContactTextBox" runat="server" />
	<asp:PlaceHolder id="ContactLookupPlaceHolder" runat="server"><a href="Modules/StaffDirectory/SearchStaffDialog.aspx?scriptToRun=SetSystemRequestContact" target="_blank" rel="opener">Find</a></asp:PlaceHolder></td></tr>
<tr><td>Type</td><td><lz:ReadOnlyDropDownList id="RequestTypeDropDownList" runat="server"><asp:ListItem>One-time Request</asp:ListItem><asp:ListItem>Problem Resolution</asp:ListItem><asp:ListItem>Regularly Scheduled Production</asp:ListItem></lz:ReadOnlyDropDownList></td></tr>
<tr><td>Title</td><td><asp:TextBox id="RequestTitleTextBox" runat="server" MaxLength="100" /></td></tr>
<tr><td>Description</td><td><asp:TextBox id="RequestDescriptionTextArea" runat="server" TextMode="MultiLine" /></td></tr>
<tr><td>Justification</td><td><asp:TextBox id="JustificationTextArea" runat="server" TextMode="MultiLine" /></td></tr>
<tr><td>Wanted by</td><td><asp:TextBox id="RequestedCompletionDate" runat="server" /></td></tr>
<asp:PlaceHolder id="ContactInformationPlaceHolder" runat="server">
<tr><td>Director</td><td><lz:ReadOnlyDropDownList id="ApprovalDropDownList" runat="server"><asp:ListItem Value="">Not yet</asp:ListItem><asp:ListItem>Approved</asp:ListItem><asp:ListItem>Denied</asp:ListItem></lz:ReadOnlyDropDownList> on <asp:TextBox id="ApprovalDateTextBox" runat="server" /></td></tr>
<tr><td>MIS</td><td>confirmed <asp:TextBox id="MISConfirmationDateTextBox" runat="server" /> task <asp:TextBox id="MISTaskNumberTextBox" runat="server" /> completed <asp:TextBox id="MISCompletionDateTextBox" runat="server" /></td></tr>
<tr><td>Priority</td><td><asp:TextBox id="PriorityTextBox" runat="server" /></td></tr>
</asp:PlaceHolder>
</table>
<p><asp:Button id="SaveButton" runat="server" Text="Save" /> <asp:Button id="SubmitButton" runat="server" Text="Submit" /> <asp:Button id="DeleteButton" runat="server" Text="Delete" /> <asp:Button id="DoneButton" runat="server" Text="Done" />
<asp:PlaceHolder id="ShowPrintButtonPlaceHolder" runat="server"><a href="Modules/DRSMISRequest/PrintSystemRequest.aspx?RequestID=<%= RequestIDHiddenValue.Value %>" target="_blank">Print</a></asp:PlaceHolder></p>
