<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.EmptyControl" %>
<h1>Restricted page</h1>
<p>This page is restricted. Log in with an account that may see it.</p>
