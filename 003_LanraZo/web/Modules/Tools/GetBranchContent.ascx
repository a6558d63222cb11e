<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.GetBranchContent" %>
<div class="branchContent"><asp:Repeater id="BranchContentRepeater" runat="server" EnableViewState="false"><ItemTemplate><%# GetContentForItem((string)Eval("Title"), (string)Eval("Content")) %></ItemTemplate></asp:Repeater></div>
