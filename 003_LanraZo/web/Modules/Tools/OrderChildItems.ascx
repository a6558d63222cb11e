<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.OrderChildItems" %>
<h1>Order the pages under <%= LanraZoItem.Title %></h1>
<asp:PlaceHolder id="NotAuthorizedToViewPagePlaceHolder" runat="server" Visible="false"><p class="error">You need Approve authority to order these pages.</p></asp:PlaceHolder>
<asp:PlaceHolder id="AuthorizedToViewPagePlaceHolder" runat="server">
<asp:PlaceHolder id="NoChildrenPlaceHolder" runat="server" Visible="false"><p>This page has no pages under it.</p></asp:PlaceHolder>
<asp:PlaceHolder id="HasChildrenPlaceHolder" runat="server">
<table><asp:Repeater id="ChildPageOrderRepeater" runat="server"><ItemTemplate><tr><td><%# Eval("Title") %></td><td><input type="hidden" name="Item<%# Container.ItemIndex %>" value="<%# Eval("ItemID") %>" /><input type="text" size="3" name="Order<%# Container.ItemIndex %>" value="<%# Eval("SortOrder") %>" /></td></tr></ItemTemplate></asp:Repeater></table>
<p><asp:Button id="SaveButton" runat="server" Text="Save order" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" /></p>
</asp:PlaceHolder></asp:PlaceHolder>
