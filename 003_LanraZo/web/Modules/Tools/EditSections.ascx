<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.EditSections" %>
<h1>Sections</h1>
<asp:PlaceHolder id="CannotDeleteSectionPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">The section <%= SectionToDelete %> still has pages and was not deleted.</p></asp:PlaceHolder>
<asp:PlaceHolder id="CannotAddSectionPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">That section ID is already in use.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemDoesNotExistPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">There is no page with that ID.</p></asp:PlaceHolder>
<table><tr><th>ID</th><th>Name</th><th>Parent</th><th>Show in search</th><th></th></tr>
<asp:Repeater id="SectionRepeater" runat="server" EnableViewState="false"><ItemTemplate><tr><td><%# Eval("SectionID") %><input type="hidden" name="SectionID<%# Container.ItemIndex %>" value="<%# Eval("SectionID") %>" /><input type="hidden" name="ParentID<%# Container.ItemIndex %>" value="<%# Eval("ParentID") %>" /></td>
<td><input type="text" name="Name<%# Container.ItemIndex %>" value="<%# Eval("Name") %>" /><input type="hidden" name="OriginalName<%# Container.ItemIndex %>" value="<%# Eval("OriginalName") %>" /></td><td><%# Eval("ParentID") %></td>
<td><input type="checkbox" name="ShowInSearch<%# Container.ItemIndex %>" value="1" <%# (bool)Eval("ShowInSearch") ? "checked=\"checked\"" : "" %> /><input type="hidden" name="OriginalShowInSearch<%# Container.ItemIndex %>" value="<%# (bool)Eval("OriginalShowInSearch") ? "1" : "" %>" /></td>
<td><input type="submit" name="Save<%# Container.ItemIndex %>" value="Save" /> <input type="submit" name="Delete<%# Container.ItemIndex %>" value="Delete" /></td></tr></ItemTemplate></asp:Repeater></table>
<h2>Add a section</h2>
<p><label>Section page ID <asp:TextBox id="SectionIDTextBox" runat="server" /></label> <label>Parent section <asp:TextBox id="ParentIDTextBox" runat="server" /></label>
<label>Name <asp:TextBox id="SectionNameTextBox" runat="server" /></label> <asp:CheckBox id="ShowInSearchCheckBox" runat="server" Checked="true" Text="Show in search" />
<asp:Button id="AddSectionButton" runat="server" Text="Add section" /></p>
