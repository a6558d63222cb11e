<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.RedirectToParent" %>
