<%@ Control Language="C#" Inherits="LanraZo.Modules.StaffDirectory.EditLocation" %>
<%@ Register TagPrefix="lz" TagName="PageErrors" Src="~/Modules/Error/PageErrors.ascx" %>
<h1><%= LanraZoPage.PageTitle %></h1>
<asp:PlaceHolder id="NotEnoughAuthorityToEditPlaceHolder" runat="server" Visible="false"><p class="error">You may not edit locations.</p></asp:PlaceHolder>
<asp:PlaceHolder id="NotInSameDivisionPlaceHolder" runat="server" Visible="false"><p class="error">This location is not in your division.</p></asp:PlaceHolder>
<asp:PlaceHolder id="CanEditLocationsPlaceHolder" runat="server">
<lz:PageErrors id="PageErrors" runat="server" />
<asp:CustomValidator id="LocationNameInUseCustomValidator" runat="server" ErrorMessage="That location name is already in use." Display="None" EnableClientScript="false" />
<asp:CustomValidator id="ZipCodeCustomValidator" runat="server" ErrorMessage="The zip code is not valid." Display="None" EnableClientScript="false" />
<asp:CustomValidator id="PhoneCustomValidator" runat="server" ErrorMessage="The phone number is not valid." Display="None" EnableClientScript="false" />
<asp:CustomValidator id="TTYCustomValidator" runat="server" ErrorMessage="The TTY number is not valid." Display="None" EnableClientScript="false" />
<asp:CustomValidator id="FaxCustomValidator" runat="server" ErrorMessage="The fax number is not valid." Display="None" EnableClientScript="false" />
<asp:CustomValidator id="CannotDeleteLocationCustomValidator" runat="server" ErrorMessage="People still work at this location." Display="None" EnableClientScript="false" />
<table>
<tr><td>Name</td><td><asp:TextBox id="LocationNameTextBox" runat="server" /></td></tr>
<tr><td>Address</td><td><asp:TextBox id="StreetAddressTextBox" runat="server" /> Suite <asp:TextBox id="SuiteNumberTextBox" runat="server" /></td></tr>
<tr><td>City, zip</td><td><asp:TextBox id="CityTextBox" runat="server" /> <asp:TextBox id="ZipCodeTextBox" runat="server" /></td></tr>
<tr><td>Phone, TTY, fax</td><td><asp:TextBox id="PhoneTextBox" runat="server" /> <asp:TextBox id="TTYTextBox" runat="server" /> <asp:TextBox id="FaxTextBox" runat="server" /></td></tr>
<tr><td>County, region</td><td><asp:DropDownList id="CountyDropDownList" runat="server"><asp:ListItem Value="">None</asp:ListItem><asp:ListItem Value="Sangamon">Sangamon</asp:ListItem><asp:ListItem Value="Cook">Cook</asp:ListItem></asp:DropDownList>
	<asp:DropDownList id="RegionDropDownList" runat="server"><asp:ListItem Value="">None</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>Division</td><td><lz:CachedDropDownList id="DivisionIDDropDownList" runat="server" /></td></tr>
</table>
<h2>Location codes</h2>
<table><asp:Repeater id="LocationCodeRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><input type="text" name="LocationCode<%# Container.ItemIndex %>" value="<%# Eval("Code") %>" /></td><td><input type="text" name="Description<%# Container.ItemIndex %>" value="<%# Eval("Description") %>" /></td>
<td>Coordinator ID <input type="text" size="4" name="UserID<%# Container.ItemIndex %>" value="<%# Eval("UserID") %>" /><input type="hidden" name="UserName<%# Container.ItemIndex %>" value="<%# Eval("UserName") %>" /> <%# Eval("UserName") %></td>
<td><label><input type="checkbox" name="Delete<%# Container.ItemIndex %>" /> remove</label></td></tr></ItemTemplate></asp:Repeater>
<tr><td><input type="text" name="LocationCodeNew" /></td><td><input type="text" name="DescriptionNew" /></td><td>Coordinator ID <input type="text" size="4" name="UserIDNew" /></td><td></td></tr></table>
<p><asp:Button id="SubmitButton" runat="server" Text="Save" /> <asp:Button id="DeleteButton" runat="server" Text="Delete" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" /></p>
</asp:PlaceHolder>
