<%@ Control Language="C#" Inherits="LanraZo.Modules.StaffDirectory.EditJobTitle" %>
<h1><%= LanraZoPage.PageTitle %></h1>
<asp:PlaceHolder id="NotEnoughAuthorityToEditPlaceHolder" runat="server" Visible="false"><p class="error">You may not edit job titles.</p></asp:PlaceHolder>
<asp:PlaceHolder id="NotInSameDivisionPlaceHolder" runat="server" Visible="false"><p class="error">This job title is not in your division.</p></asp:PlaceHolder>
<asp:PlaceHolder id="CanEditJobTitlesPlaceHolder" runat="server">
<asp:PlaceHolder id="JobTitleNameIsRequiredPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">A name is required.</p></asp:PlaceHolder>
<asp:PlaceHolder id="DivisionIsRequiredPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">A division is required.</p></asp:PlaceHolder>
<asp:PlaceHolder id="JobTitleNameIsAlreadyBeingUsedPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">That job title already exists in the division.</p></asp:PlaceHolder>
<asp:PlaceHolder id="CannotDeleteJobPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">People still have this job title.</p></asp:PlaceHolder>
<p><label>Name <asp:TextBox id="JobTitleNameTextBox" runat="server" /></label> <label>Division <lz:CachedDropDownList id="DivisionIDDropDownList" runat="server" /></label></p>
<p><asp:Button id="SubmitButton" runat="server" Text="Save" /> <asp:Button id="DeleteButton" runat="server" Text="Delete" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" /></p>
</asp:PlaceHolder>
