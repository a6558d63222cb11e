<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.CopyItem" %>
<h1>Copy a page</h1>
<asp:PlaceHolder id="PagesWereCopiedPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p>The pages were copied.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemIDAndParentIDNeedToBeIntegersPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">The page and the new parent must be page IDs.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemToCopyAndParentMustBeDifferentPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">The page and the new parent must differ.</p></asp:PlaceHolder>
<asp:PlaceHolder id="CopyOptionRequiredPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">Choose what to copy.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemIDDoesNotExistPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">There is no page with that ID.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ParentIDDoesNotExistPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">There is no parent page with that ID.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemToCopyHasOrphansPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">The branch has orphaned pages.</p></asp:PlaceHolder>
<p><label>Page ID <asp:TextBox id="ItemIDTextBox" runat="server" /></label> <label>New parent ID <asp:TextBox id="ParentIDTextBox" runat="server" /></label>
<asp:DropDownList id="CopyOptionDropDownList" runat="server"><asp:ListItem Value="">What to copy</asp:ListItem><asp:ListItem Value="1">The page only</asp:ListItem><asp:ListItem Value="0">The page and the pages under it</asp:ListItem></asp:DropDownList></p>
<asp:PlaceHolder id="ParentSitePlaceHolder" runat="server" Visible="false"><p><label>The new parent is on several sites; copy to <asp:DropDownList id="ParentSiteDropDownList" runat="server" /></label></p></asp:PlaceHolder>
<input type="hidden" id="ShowParentSiteDropDownListHiddenValue" runat="server" />
<p><asp:Button id="SubmitButton" runat="server" Text="Copy" /></p>
