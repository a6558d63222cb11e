<%@ Control Language="C#" Inherits="LanraZo.Modules.TORVILIOEquipment.LoanEquipment" %>
<h1>Loan equipment</h1>
<p>Date <asp:TextBox id="DateTextBox" runat="server" /> Entered by <asp:TextBox id="EnteredByTextBox" runat="server" ReadOnly="true" /></p>
<input type="hidden" id="TransactionIDHiddenValue" runat="server" /><input type="hidden" id="PrintDateHiddenValue" runat="server" />
<fieldset><legend>From</legend>
<p>Location code <asp:TextBox id="FromLocationCodeTextBox" runat="server" /> <asp:PlaceHolder id="FromLocationLookupButtonPlaceHolder" runat="server"><input type="button" value="Find" onclick="window.open('Modules/StaffDirectory/SearchLocationCode.aspx?scriptToRun=setFromLocation', 'find');" /></asp:PlaceHolder>
Location <asp:TextBox id="FromLocationTextBox" runat="server" /></p>
<p>Address <asp:TextBox id="FromLocationAddressTextBox" runat="server" /> Building/floor <asp:TextBox id="FromLocationBuildingFloorTextBox" runat="server" /> City <asp:TextBox id="FromLocationCityTextBox" runat="server" /></p>
<p>Coordinator <input type="hidden" id="FromPropertyControlCoordinatorUserIDHiddenValue" runat="server" /><asp:TextBox id="FromPropertyControlCoordinatorNameTextBox" runat="server" />
Phone <asp:TextBox id="FromPropertyControlCoordinatorPhoneTextBox" runat="server" /> Pager <asp:TextBox id="FromPropertyControlCoordinatorPagerTextBox" runat="server" /> Cell <asp:TextBox id="FromPropertyControlCoordinatorCellTextBox" runat="server" /></p>
<script>function setFromLocation(code) { document.getElementById('<%= FromLocationCodeTextBox.ClientID %>').value = code; }</script>
</fieldset>
<fieldset><legend>To</legend>
<p>Location code <asp:TextBox id="ToLocationCodeTextBox" runat="server" /> <asp:PlaceHolder id="ToLocationLookupButtonPlaceHolder" runat="server"><input type="button" value="Find" onclick="window.open('Modules/StaffDirectory/SearchLocationCode.aspx?scriptToRun=setToLocation', 'find');" /></asp:PlaceHolder>
Location <asp:TextBox id="ToLocationTextBox" runat="server" /></p>
<p>Address <asp:TextBox id="ToLocationAddressTextBox" runat="server" /> Building/floor <asp:TextBox id="ToLocationBuildingFloorTextBox" runat="server" /> City <asp:TextBox id="ToLocationCityTextBox" runat="server" /></p>
<p>Coordinator <input type="hidden" id="ToPropertyControlCoordinatorUserIDHiddenValue" runat="server" /><asp:TextBox id="ToPropertyControlCoordinatorNameTextBox" runat="server" />
Phone <asp:TextBox id="ToPropertyControlCoordinatorPhoneTextBox" runat="server" /> Pager <asp:TextBox id="ToPropertyControlCoordinatorPagerTextBox" runat="server" /> Cell <asp:TextBox id="ToPropertyControlCoordinatorCellTextBox" runat="server" /></p>
<script>function setToLocation(code) { document.getElementById('<%= ToLocationCodeTextBox.ClientID %>').value = code; }</script>
</fieldset>
<p>Assigned to <input type="hidden" id="AssignedToUserID" runat="server" /><asp:TextBox id="AssignedToUserName" runat="server" /> <asp:PlaceHolder id="AssignedToUserNameLookupButtonPlaceHolder" runat="server"><input type="button" value="Find" onclick="window.open('Modules/StaffDirectory/SearchStaffDialog.aspx?scriptToRun=setAssignee', 'find');" /></asp:PlaceHolder>
Due <asp:TextBox id="DateDueTextBox" runat="server" /></p>
<script>function setAssignee(id, name) { document.getElementById('<%= AssignedToUserID.ClientID %>').value = id; document.getElementById('<%= AssignedToUserName.ClientID %>').value = name; }</script>
<p>Comments <asp:TextBox id="CommentsTextBox" runat="server" TextMode="MultiLine" /></p>
<table class="items" id="EquipmentItems"><tr><th>Equipment</th><th>Returned</th><th></th></tr>
<asp:PlaceHolder id="UseEquipmentInQueryStringPlaceHolder" runat="server"><tr><td><%= Manufacturer + " " + Model + " (" + TagNumber + ")" %><input type="hidden" name="EquipmentIDNew" value="<%= Request.QueryString["EquipmentID"] %>" /><input type="hidden" name="ManufacturerNew" value="<%= Manufacturer %>" /><input type="hidden" name="ModelNew" value="<%= Model %>" /><input type="hidden" name="TagNumberNew" value="<%= TagNumber %>" /></td><td><input type="text" name="ReturnDateNew" /></td><td></td></tr></asp:PlaceHolder>
<asp:Repeater id="EquipmentToLoanRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><%# Eval("EquipmentDescription") %><input type="hidden" name="EquipmentID<%# Eval("EquipmentID") %>" value="<%# Eval("EquipmentID") %>" /><input type="hidden" name="Manufacturer<%# Eval("EquipmentID") %>" value="<%# Eval("Manufacturer") %>" /><input type="hidden" name="Model<%# Eval("EquipmentID") %>" value="<%# Eval("Model") %>" /><input type="hidden" name="TagNumber<%# Eval("EquipmentID") %>" value="<%# Eval("TagNumber") %>" /></td>
<td><input type="text" name="ReturnDate<%# Eval("EquipmentID") %>" value="<%# Eval("ReturnDate") %>" /></td><td><label><input type="checkbox" name="Delete<%# Eval("EquipmentID") %>" /> remove</label></td></tr></ItemTemplate></asp:Repeater></table>
<asp:PlaceHolder id="AddEquipmentToLoanTransactionPlaceHolder" runat="server"><p><input type="button" value="Add equipment" onclick="window.open('Modules/TORVILIOEquipment/SearchEquipmentDialog.aspx?LocationCode=' + document.getElementById('<%= FromLocationCodeTextBox.ClientID %>').value, 'find');" /></p></asp:PlaceHolder>
<script>function addEquipment(id, tagNumber, manufacturer, model) { addEquipmentRow('<td><input type="text" name="ReturnDate#" /></td>', id, tagNumber, manufacturer, model); }
function printTransaction() { window.open('Modules/TORVILIOEquipment/PrintLoanTransaction.aspx?TransactionID=' + document.getElementById('<%= TransactionIDHiddenValue.ClientID %>').value); return false; }</script>
<p><asp:Button id="SaveButton" runat="server" Text="Save" /> <asp:Button id="PrintButton" runat="server" Text="Print" OnClientClick="return printTransaction();" /> <asp:Button id="DeleteButton" runat="server" Text="Delete" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" /></p>
