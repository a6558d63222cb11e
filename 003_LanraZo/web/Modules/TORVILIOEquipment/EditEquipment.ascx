<%@ Control Language="C#" Inherits="LanraZo.Modules.TORVILIOEquipment.EditEquipment" %>
<%@ Register TagPrefix="lz" TagName="PageErrors" Src="~/Modules/Error/PageErrors.ascx" %>
<h1><%= Heading %></h1>
<lz:PageErrors id="PageErrors" runat="server" />
<input type="hidden" id="ShouldCloseDialogHiddenValue" runat="server" /><input type="hidden" id="EquipmentIDHiddenValue" runat="server" /><input type="hidden" id="IsDialogHiddenValue" runat="server" />
<asp:PlaceHolder id="TagNumberNeedsToBeUniquePlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">Another piece of equipment has that tag number.</p></asp:PlaceHolder>
<table>
<tr><td>Type</td><td><asp:DropDownList id="EquipmentTypeDropDownList" runat="server" AutoPostBack="true"><asp:ListItem Value="">Choose</asp:ListItem><asp:ListItem Value="MIS">MIS</asp:ListItem><asp:ListItem Value="BS">Business Services</asp:ListItem></asp:DropDownList>
	Category <asp:DropDownList id="CategoryTypeDropDownList" runat="server" AutoPostBack="true" EnableViewState="false" /> Subcategory <asp:DropDownList id="SubCategoryDropDownList" runat="server" EnableViewState="false" /></td></tr>
<tr><td>Tag, serial</td><td><asp:TextBox id="TagNumberTextBox" runat="server" /> <asp:TextBox id="SerialNumberTextBox" runat="server" /></td></tr>
<tr><td>Manufacturer, model</td><td><asp:TextBox id="ManufacturerTextBox" runat="server" /> <asp:TextBox id="ModelTextBox" runat="server" /></td></tr>
<tr><td>BOA number</td><td><asp:TextBox id="BOANumberTextBox" runat="server" /></td></tr>
<tr><td>Condition</td><td><asp:DropDownList id="ConditionTypeDropDownList" runat="server"><asp:ListItem Value="Good">Good</asp:ListItem><asp:ListItem Value="Fair">Fair</asp:ListItem><asp:ListItem Value="Poor">Poor</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>Comments</td><td><asp:TextBox id="CommentsTextBox" runat="server" TextMode="MultiLine" /></td></tr>
<asp:PlaceHolder id="AddTransactionPlaceHolder" runat="server"><tr><td>Location</td><td><input type="hidden" id="LocationCodeHiddenValue" runat="server" /><input type="hidden" id="LocationNameHiddenValue" runat="server" /><asp:TextBox id="LocationTextBox" runat="server" onchange="setLocation(this.value);" /> <input type="button" value="Find" onclick="window.open('Modules/StaffDirectory/SearchLocationCode.aspx?scriptToRun=setLocation', 'location');" /> Room <asp:TextBox id="RoomNumberTextBox" runat="server" /></td></tr>
<script>function setLocation(code, locationID, name) { document.getElementById('<%= LocationTextBox.ClientID %>').value = document.getElementById('<%= LocationCodeHiddenValue.ClientID %>').value = code; document.getElementById('<%= LocationNameHiddenValue.ClientID %>').value = name || ''; }</script>
<tr><td>Assigned to</td><td><input type="hidden" id="AssignedToUserID" runat="server" /><asp:TextBox id="AssignedToUserName" runat="server" /></td></tr></asp:PlaceHolder>
</table>
<p><asp:Button id="SaveButton" runat="server" Text="Save" /> <asp:Button id="DeleteButton" runat="server" Text="Delete" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" /></p>
<asp:PlaceHolder id="ExistingEquipmentLinksPlaceHolder" runat="server"><asp:PlaceHolder id="MoveLoanEquipmentLinksPlaceHolder" runat="server"><p><a href="page.aspx?module=6&amp;type=3&amp;item=<%= LanraZoPage.ItemID %>&amp;EquipmentID=<%= Request.QueryString["EquipmentID"] %>">Move</a> | <a href="page.aspx?module=6&amp;type=2&amp;item=<%= LanraZoPage.ItemID %>&amp;EquipmentID=<%= Request.QueryString["EquipmentID"] %>">Loan</a></p></asp:PlaceHolder>
<h2>History</h2><table class="history"><asp:Repeater id="EquipmentHistoryRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><%# GetTransactionTypeHTML(Container.DataItem) %></td><td><%# GetTransactionDateHTML(Container.DataItem) %></td><td><%# Eval("AssigneeLocationName") %></td><td><%# Eval("AssigneeName") %></td></tr></ItemTemplate></asp:Repeater></table></asp:PlaceHolder>
<asp:Literal id="SubCategoriesLiteral" runat="server" />
<script>if (document.getElementById('<%= ShouldCloseDialogHiddenValue.ClientID %>').value == 'true') {
	window.opener.addEquipment(document.getElementById('<%= EquipmentIDHiddenValue.ClientID %>').value, document.getElementById('<%= TagNumberTextBox.ClientID %>').value.toLowerCase(), document.getElementById('<%= ManufacturerTextBox.ClientID %>').value, document.getElementById('<%= ModelTextBox.ClientID %>').value);
	window.close();
}</script>
