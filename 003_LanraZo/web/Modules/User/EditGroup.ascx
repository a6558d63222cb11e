<%@ Control Language="C#" Inherits="LanraZo.Modules.User.EditGroup" %>
<h1>Edit group</h1>
<asp:PlaceHolder id="LoginErrorPlaceHolder" runat="server" Visible="false"><p class="error">Log in to edit groups.</p></asp:PlaceHolder>
<asp:PlaceHolder id="UnableToEditGroupPlaceHolder" runat="server" Visible="false"><p class="error">You may not edit this group.</p></asp:PlaceHolder>
<asp:PlaceHolder id="AbleToEditGroupPlaceHolder" runat="server">
<asp:PlaceHolder id="GroupNameIsRequiredPlaceHolder" runat="server" Visible="false"><p class="error">A group name is required.</p></asp:PlaceHolder>
<p><label>Name <asp:TextBox id="GroupTextBox" runat="server" /></label> <asp:CheckBox id="OnlyOnePersonCheckBox" runat="server" Text="Only one person in this group" /></p>
<asp:PlaceHolder id="NoGroupMembersPlaceHolder" runat="server" Visible="false"><p>The group has no members.</p></asp:PlaceHolder>
<table class="members"><asp:Repeater id="GroupMembersRepeater" runat="server"><ItemTemplate><tr><td><%# Eval("FirstName") %> <%# Eval("LastName") %> (<%# Eval("UserName") %>)</td>
<td><input type="hidden" name="groupAdminOriginal<%# Eval("UserID") %>" value="<%# Eval("IsGroupAdmin") %>" /><label><input type="checkbox" name="groupAdmin<%# Eval("UserID") %>" <%# (bool)Eval("IsGroupAdmin") ? "checked=\"checked\"" : "" %> /> group admin</label></td>
<td><label><input type="checkbox" name="deleteMembership<%# Eval("UserID") %>" /> remove</label></td></tr></ItemTemplate></asp:Repeater></table>
<p><label>Add the user with ID <input type="text" id="NewMemberUserID" size="5" /></label>
<input type="button" value="Add member" onclick="var f = this.form, i = document.createElement('input'); i.type = 'hidden'; i.name = 'newUser' + document.getElementById('NewMemberUserID').value; i.value = '1'; f.appendChild(i);" /></p>
<p><asp:Button id="SaveButton" runat="server" Text="Save" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" /></p>
<ul class="error"><asp:Repeater id="NonCompatibleGroupRepeater" runat="server" EnableViewState="false"><ItemTemplate><li>Not compatible with the group <%# Eval("GroupID") %> <%# Eval("Name") %></li></ItemTemplate></asp:Repeater></ul>
</asp:PlaceHolder>
