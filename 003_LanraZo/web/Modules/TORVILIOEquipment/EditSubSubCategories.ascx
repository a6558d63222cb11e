<%@ Control Language="C#" Inherits="LanraZo.Modules.TORVILIOEquipment.EditSubSubCategories" %>
<h1>Subcategories of <%= Server.HtmlEncode(Request.QueryString["Category"]) %></h1>
<asp:PlaceHolder id="SubCategoryIsNotUniquePlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">That subcategory already exists.</p></asp:PlaceHolder>
<asp:PlaceHolder id="SubCategoryIsBeingUsedPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">Equipment is in this subcategory. <asp:Button id="ConfirmDeleteButton" runat="server" Text="Delete it anyway" /></p></asp:PlaceHolder>
<input type="hidden" id="SubCategoryToDeleteHiddenValue" runat="server" />
<table><asp:Repeater id="SubCategoryRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><input type="hidden" name="OldSubCategory<%# Container.ItemIndex %>" value="<%# Container.DataItem %>" /><input type="text" name="SubCategory<%# Container.ItemIndex %>" value="<%# Container.DataItem %>" /></td>
<td><input type="submit" name="Save<%# Container.ItemIndex %>" value="Save" /> <input type="submit" name="Delete<%# Container.ItemIndex %>" value="Delete" /></td></tr></ItemTemplate></asp:Repeater></table>
<p><asp:TextBox id="NewSubCategoryTextBox" runat="server" /> <asp:Button id="AddNewSubCategoryButton" runat="server" Text="Add subcategory" /> <asp:Button id="DoneEditingButton" runat="server" Text="Done" /></p>
