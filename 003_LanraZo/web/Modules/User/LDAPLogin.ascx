<%@ Control Language="C#" Inherits="LanraZo.Modules.User.LDAPLogin" %>
<h1>Log in with your directory password</h1>
<asp:PlaceHolder id="InvalidUserPlaceHolder" runat="server" Visible="false"><p class="error">There is no user with that user name.</p></asp:PlaceHolder>
<asp:PlaceHolder id="NovellLoginErrorPlaceHolder" runat="server" Visible="false"><p class="error">The password is not correct.</p></asp:PlaceHolder>
<asp:PlaceHolder id="FixedLoginPlaceHolder" runat="server" Visible="false"><p>The user's context was updated from the directory.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ContextDoesNotExistPlaceHolder" runat="server" Visible="false"><p class="error">The directory has no such user.</p></asp:PlaceHolder>
<asp:PlaceHolder id="MultipleContexsFoundPlaceHolder" runat="server" Visible="false"><p class="error">The directory has more than one such user; the first was used.</p></asp:PlaceHolder>
<p><label>User name <asp:TextBox id="UserNameTextBox" runat="server" /></label></p>
<p><label>Password <asp:TextBox id="PasswordTextBox" runat="server" TextMode="Password" /></label></p>
<input type="hidden" id="ReferrerHiddenValue" runat="server" />
<p><asp:Button id="LoginButton" runat="server" Text="Log in" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" /></p>
