<%@ Page Language="C#" Inherits="LanraZo.Modules.DRSMISRequest.SelectCostCenterCodeDialog" %>
<!DOCTYPE html>
<html>
<head><title>Cost centre</title></head>
<body>
<form runat="server">
<asp:PlaceHolder id="NoCostCenterCodePlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">That office has no cost centre.</p></asp:PlaceHolder>
<p>Bureau <asp:DropDownList id="BureauDropDownList" runat="server"><asp:ListItem>Admin</asp:ListItem><asp:ListItem>BFS</asp:ListItem><asp:ListItem>BBS</asp:ListItem><asp:ListItem>HSP</asp:ListItem><asp:ListItem>ISVI</asp:ListItem><asp:ListItem>ISD</asp:ListItem><asp:ListItem>ICRE-R</asp:ListItem></asp:DropDownList>
Office <asp:DropDownList id="OfficeDropDownList" runat="server"><asp:ListItem>Budget Office</asp:ListItem><asp:ListItem>Field Services</asp:ListItem><asp:ListItem>Main Campus</asp:ListItem><asp:ListItem>Springfield Office</asp:ListItem></asp:DropDownList></p>
<input type="hidden" id="CostCenterCodeHiddenValue" runat="server" />
<p><asp:Button id="SubmitButton" runat="server" Text="Select" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" OnClientClick="window.close(); return false;" /></p>
<script type="text/javascript">
var code = document.getElementById('<%= CostCenterCodeHiddenValue.ClientID %>').value;
if (code != '' && window.opener) { window.opener.document.getElementById('<%= Server.HtmlEncode(Request.QueryString["field"]) %>').value = code; window.close(); }
</script>
</form>
</body>
</html>
