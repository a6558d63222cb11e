<%@ Control Language="C#" Inherits="LanraZo.Modules.StaffDirectory.ChangeDivision" %>
<h1>Change division</h1>
<asp:PlaceHolder id="UnauthorizedPlaceHolder" runat="server" Visible="false"><p class="error">You may not change divisions.</p></asp:PlaceHolder>
<asp:PlaceHolder id="AuthorizedPlaceHolder" runat="server">
<asp:PlaceHolder id="NewDivisionRequiredErrorPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">Choose the new division.</p></asp:PlaceHolder>
<p><asp:TextBox id="UserNameTextBox" runat="server" ReadOnly="true" /> is in <asp:TextBox id="CurrentDivisionNameTextBox" runat="server" ReadOnly="true" /><input type="hidden" id="CurrentDivisionIDHiddenField" runat="server" /></p>
<p><label>New division <lz:CachedDropDownList id="NewDivisionDropDownList" runat="server" /></label> <asp:Button id="SubmitButton" runat="server" Text="Change" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" /></p>
</asp:PlaceHolder>
