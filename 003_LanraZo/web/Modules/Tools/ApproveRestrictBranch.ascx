<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.ApproveRestrictBranch" %>
<h1>Approve or restrict the branch of <%= LanraZoItem.Title %></h1>
<p><label>Approval level <asp:DropDownList id="ApprovalLevelDropDownList" runat="server"><asp:ListItem Value="">Leave as it is</asp:ListItem><asp:ListItem Value="0">Not approved</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem></asp:DropDownList></label>
<label>Restricted <asp:DropDownList id="RestrictBranchDropDownList" runat="server"><asp:ListItem Value="">Leave as it is</asp:ListItem><asp:ListItem Value="1">Restricted</asp:ListItem><asp:ListItem Value="0">Not restricted</asp:ListItem></asp:DropDownList></label>
<asp:Button id="SubmitButton" runat="server" Text="Apply to the branch" /></p>
