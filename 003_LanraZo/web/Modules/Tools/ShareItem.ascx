<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.ShareItem" %>
<h1>Share a page of another site under <%= LanraZoItem.Title %></h1>
<asp:PlaceHolder id="PagesSharedPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p>The pages are shared.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemDoesNotExistErrorPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">There is no page with that ID.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemNotInSiteErrorPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">That page is not on the chosen site.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemAlreadySharedErrorPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">That page is already on this site.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ChildAlreadySharedErrorPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">A page under it is already on this site.</p></asp:PlaceHolder>
<p><label>Site <asp:DropDownList id="SiteDropDownList" runat="server" /></label> <label>Page ID <asp:TextBox id="ItemIDTextBox" runat="server" /></label>
<asp:CheckBox id="ShareChildPagesCheckBox" runat="server" Text="With the pages under it" /> <asp:Button id="SubmitButton" runat="server" Text="Share" /></p>
