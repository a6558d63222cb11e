<%@ Control Language="C#" Inherits="LanraZo.Modules.StaffDirectory.AddStaff" %>
<h1>Add a person</h1>
<asp:PlaceHolder id="DivisionIsRequiredPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">Choose a division.</p></asp:PlaceHolder>
<p><label>Division <lz:CachedDropDownList id="DivisionDropDownList" runat="server" /></label> <asp:Button id="SubmitButton" runat="server" Text="Next" /></p>
