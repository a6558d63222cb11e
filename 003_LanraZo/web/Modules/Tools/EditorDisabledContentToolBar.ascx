<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.EmptyControl" %>
<lz:ShowToAuthorityLevel runat="server" AuthorityLevel="2"><p class="toolBar">Editing is turned off.</p></lz:ShowToAuthorityLevel>
