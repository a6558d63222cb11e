<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.EmptyControl" %>
<h1>Inactive page</h1>
<p>This page is not active.</p>
