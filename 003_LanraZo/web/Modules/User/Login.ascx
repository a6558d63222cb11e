<%@ Control Language="C#" Inherits="LanraZo.Modules.User.Login" %>
<h1>Log in</h1>
<asp:PlaceHolder id="InvalidUserPlaceHolder" runat="server" Visible="false"><p class="error">There is no user with that user name.</p></asp:PlaceHolder>
<asp:PlaceHolder id="LoginErrorPlaceHolder" runat="server" Visible="false"><p class="error">The password is not correct.</p></asp:PlaceHolder>
<p><label>User name <asp:TextBox id="UserNameTextBox" runat="server" /></label></p>
<p><label>Password <asp:TextBox id="PasswordTextBox" runat="server" TextMode="Password" /></label></p>
<input type="hidden" id="ReferrerHiddenValue" runat="server" />
<p><asp:Button id="LoginButton" runat="server" Text="Log in" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" /></p>
