<%@ Page Language="C#" Inherits="LanraZo.Modules.DRSMISRequest.RequestNarrativeAndJustification" %>
<!DOCTYPE html>
<html>
<head><title>Narrative and justification</title></head>
<body>
<form runat="server">
<h1>Request #<%= Server.HtmlEncode(Request.QueryString["RequestID"]) %></h1>
<p>Narrative description<br /><asp:TextBox id="NarrativeTextBox" runat="server" TextMode="MultiLine" ReadOnly="true" Rows="8" Columns="60" /></p>
<p>Justification<br /><asp:TextBox id="JustificationTextBox" runat="server" TextMode="MultiLine" ReadOnly="true" Rows="8" Columns="60" /></p>
<p><input type="button" value="Close" onclick="window.close();" /></p>
</form>
</body>
</html>
