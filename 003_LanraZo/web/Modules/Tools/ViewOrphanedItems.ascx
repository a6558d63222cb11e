<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.ViewOrphanedItems" %>
<h1>Orphaned pages</h1>
<asp:PlaceHolder id="NoOrphanPagesPlaceHolder" runat="server"><p>There are no orphaned pages.</p></asp:PlaceHolder>
<ul><asp:Repeater id="OrphanPagesRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# Eval("Title") %></a> (its parent <%# Eval("ParentID") %> is gone)</li></ItemTemplate></asp:Repeater></ul>
