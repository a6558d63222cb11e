<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.BaseItem" %>
<h1><%= LanraZoItem.Title %></h1>
<div class="content"><%= Content %></div>
