<%@ Page Language="C#" Inherits="LanraZo.LanraZoPage" %>
<!DOCTYPE html>
<html>
<head>
	<title><%= SiteTitle %> - <%= PageTitle %></title>
	<link rel="stylesheet" href="Page.css" />
	<asp:Repeater id="CssFileRepeater" runat="server"><ItemTemplate><link rel="stylesheet" href="<%# Container.DataItem %>" /></ItemTemplate></asp:Repeater>
	<asp:Repeater id="JavascriptFileRepeater" runat="server"><ItemTemplate><script src="<%# Container.DataItem %>"></script></ItemTemplate></asp:Repeater>
	<script>window.onload = function () { <asp:Repeater id="JavascriptOnLoadRepeater" runat="server"><ItemTemplate><%# Container.DataItem %>;</ItemTemplate></asp:Repeater> };</script>
</head>
<body>
	<div id="TopDiv" runat="server"><div id="TopLeftDiv" runat="server"></div><div id="TopRightDiv" runat="server"></div></div>
	<div class="<%= GetMainDivCssClass() %>">
		<div id="MainLeftDiv" runat="server"></div>
		<form id="MainMiddleForm" runat="server"><asp:PlaceHolder id="MainMiddlePlaceHolder" runat="server"></asp:PlaceHolder></form>
		<div id="MainRightDiv" runat="server"></div>
	</div>
	<div id="BottomDiv" runat="server"><div id="BottomLeftDiv" runat="server"></div><div id="BottomRightDiv" runat="server"></div></div>
</body>
</html>
