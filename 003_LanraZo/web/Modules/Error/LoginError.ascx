<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.EmptyControl" %>
<h1>Login error</h1>
<p>Your user name or password was not accepted by the directory.</p>
