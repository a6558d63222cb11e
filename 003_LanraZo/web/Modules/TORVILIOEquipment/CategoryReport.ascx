<%@ Control Language="C#" Inherits="LanraZo.Modules.TORVILIOEquipment.CategoryReport" %>
<h1>Equipment by category</h1>
<p><asp:DropDownList id="EquipmentTypeDropDownList" runat="server" AutoPostBack="true"><asp:ListItem Value="">Choose</asp:ListItem><asp:ListItem Value="MIS">MIS</asp:ListItem><asp:ListItem Value="BS">Business Services</asp:ListItem></asp:DropDownList>
<asp:DropDownList id="CategoryTypeDropDownList" runat="server" AutoPostBack="true" EnableViewState="false" /> <asp:DropDownList id="SubCategoryDropDownList" runat="server" EnableViewState="false" />
Location code <asp:TextBox id="LocationCodeTextBox" runat="server" /> Room <asp:TextBox id="RoomNumberTextBox" runat="server" /> <asp:Button id="SearchButton" runat="server" Text="Show" /></p>
<asp:PlaceHolder id="NoMatchesPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p>No equipment matches.</p></asp:PlaceHolder>
<table class="equipment"><asp:Repeater id="SearchResultsRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><%# Eval("TagNumber") %></td><td><%# Eval("Manufacturer") %> <%# Eval("Model") %></td><td><%# Eval("SubCategoryType") %></td><td><%# Eval("LocationCode") %></td><td><%# Eval("RoomNumber") %></td></tr></ItemTemplate></asp:Repeater></table>
