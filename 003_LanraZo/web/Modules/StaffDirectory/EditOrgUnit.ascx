<%@ Control Language="C#" Inherits="LanraZo.Modules.StaffDirectory.EditOrgUnit" %>
<%@ Register TagPrefix="lz" TagName="PageErrors" Src="~/Modules/Error/PageErrors.ascx" %>
<h1><%= LanraZoPage.PageTitle %></h1>
<asp:PlaceHolder id="NotEnoughAuthorityToEditPlaceHolder" runat="server" Visible="false"><p class="error">You may not edit org units.</p></asp:PlaceHolder>
<asp:PlaceHolder id="NotInSameDivisionPlaceHolder" runat="server" Visible="false"><p class="error">This org unit is not in your division.</p></asp:PlaceHolder>
<asp:PlaceHolder id="CanEditOrgUnitsPlaceHolder" runat="server">
<lz:PageErrors id="PageErrors" runat="server" />
<asp:CustomValidator id="OrgUnitNameInUseCustomValidator" runat="server" ErrorMessage="That org unit name is already in use." Display="None" EnableClientScript="false" />
<asp:CustomValidator id="CannotDeleteOrgUnitCustomValidator" runat="server" ErrorMessage="People or org units still belong to this org unit." Display="None" EnableClientScript="false" />
<table>
<tr><td>Name</td><td><asp:TextBox id="OrgUnitNameTextBox" runat="server" /></td></tr>
<tr><td>Parent (ID)</td><td><input type="hidden" id="ParentIDHiddenValue" runat="server" /><input type="text" size="4" name="ParentID" value="<%= ParentIDHiddenValue.Value %>" onchange="document.getElementById('<%= ParentIDHiddenValue.ClientID %>').value = this.value;" /> <asp:TextBox id="ParentOrgUnitNameTextBox" runat="server" ReadOnly="true" /> <input type="button" id="FindOrgUnitButton" runat="server" value="Find" /></td></tr>
<tr><td>Supervisor (ID)</td><td><input type="hidden" id="SupervisorIDHiddenValue" runat="server" /><input type="text" size="4" name="SupervisorID" value="<%= SupervisorIDHiddenValue.Value %>" onchange="document.getElementById('<%= SupervisorIDHiddenValue.ClientID %>').value = this.value;" /> <asp:TextBox id="SupervisorNameTextBox" runat="server" ReadOnly="true" /> <input type="button" id="FindSupervisorButton" runat="server" value="Find" onclick="window.open('Modules/StaffDirectory/SearchStaffDialog.aspx?scriptToRun=setSupervisor', 'find');" /> <asp:Button id="DeleteSupervisorButton" runat="server" Text="No supervisor" /></td></tr>
<tr><td>Division</td><td><lz:CachedDropDownList id="DivisionIDDropDownList" runat="server" /></td></tr>
</table>
<script>function setSupervisor(id, name) { document.getElementById('<%= SupervisorIDHiddenValue.ClientID %>').value = id; document.getElementById('<%= SupervisorNameTextBox.ClientID %>').value = name; }</script>
<p><asp:Button id="SubmitButton" runat="server" Text="Save" /> <asp:Button id="DeleteButton" runat="server" Text="Delete" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" /></p>
</asp:PlaceHolder>
