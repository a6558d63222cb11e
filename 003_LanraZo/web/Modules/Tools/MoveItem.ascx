<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.MoveItem" %>
<h1>Move a page</h1>
<asp:PlaceHolder id="PagesWereMovedPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p>The pages were moved.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemIDAndParentIDNeedToBeIntegersPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">The page and the new parent must be page IDs.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemToMoveAndParentMustBeDifferentPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">The page and the new parent must differ.</p></asp:PlaceHolder>
<asp:PlaceHolder id="MoveOptionRequiredPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">Choose what to move.</p></asp:PlaceHolder>
<asp:PlaceHolder id="SectionOptionRequiredPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">Choose the section.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemIDDoesNotExistPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">There is no page with that ID.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ParentIDDoesNotExistPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">There is no parent page with that ID.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemToMoveAParentOfNewParentPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">A page can't be moved under a page of its own branch.</p></asp:PlaceHolder>
<p><label>Page ID <asp:TextBox id="ItemIDTextBox" runat="server" /></label> <label>New parent ID <asp:TextBox id="ParentIDTextBox" runat="server" /></label></p>
<p><asp:DropDownList id="MoveOptionDropDownList" runat="server"><asp:ListItem Value="">What to move</asp:ListItem><asp:ListItem Value="0">The page and the pages under it</asp:ListItem><asp:ListItem Value="1">Merge the page into the new parent</asp:ListItem></asp:DropDownList>
<asp:DropDownList id="SectionOptionDropDownList" runat="server"><asp:ListItem Value="">Section</asp:ListItem><asp:ListItem Value="0">Keep the section</asp:ListItem><asp:ListItem Value="1">Use the new parent's section</asp:ListItem></asp:DropDownList>
<asp:Button id="SubmitButton" runat="server" Text="Move" /></p>
