<%@ Control Language="C#" Inherits="LanraZo.Modules.User.EditUser" %>
<%@ Register TagPrefix="lz" TagName="PageErrors" Src="~/Modules/Error/PageErrors.ascx" %>
<h1><%= LanraZoPage.PageTitle %></h1>
<lz:PageErrors id="PageErrors" runat="server" />
<asp:RequiredFieldValidator id="UserNameRequiredFieldValidator" runat="server" ControlToValidate="UserNameTextBox" ErrorMessage="A user name is required." Display="None" EnableClientScript="false" />
<asp:CustomValidator id="UserNameInUseCustomValidator" runat="server" ErrorMessage="That user name is already in use." Display="None" EnableClientScript="false" />
<asp:CustomValidator id="PhoneIsInvalidCustomValidator" runat="server" ErrorMessage="The phone number is not valid." Display="None" EnableClientScript="false" />
<table>
<tr><td>User name</td><td><asp:TextBox id="UserNameTextBox" runat="server" MaxLength="50" /></td></tr>
<tr><td>Password</td><td><asp:TextBox id="PasswordTextBox" runat="server" MaxLength="50" /></td></tr>
<tr><td>First name</td><td><asp:TextBox id="FirstNameTextBox" runat="server" MaxLength="50" /></td></tr>
<tr><td>Middle initial</td><td><asp:TextBox id="MiddleInitialTextBox" runat="server" MaxLength="1" /></td></tr>
<tr><td>Last name</td><td><asp:TextBox id="LastNameTextBox" runat="server" MaxLength="50" /></td></tr>
<tr><td>Context</td><td><asp:TextBox id="ContextTextBox" runat="server" MaxLength="255" /></td></tr>
<tr><td>Phone</td><td><asp:TextBox id="PhoneTextBox" runat="server" /> ext. <asp:TextBox id="PhoneExtensionTextBox" runat="server" MaxLength="20" />
	<asp:DropDownList id="PhoneTypeDropDownList" runat="server"><asp:ListItem Value="Voice">Voice</asp:ListItem><asp:ListItem Value="Fax">Fax</asp:ListItem><asp:ListItem Value="TTY">TTY</asp:ListItem><asp:ListItem Value="Cell">Cell</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>Email</td><td><asp:TextBox id="EmailTextBox" runat="server" MaxLength="100" /></td></tr>
</table>
<p><asp:Button id="SubmitButton" runat="server" Text="Save" /> <asp:Button id="DeleteButton" runat="server" Text="Delete" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" CausesValidation="false" /></p>
