<%@ Page Language="C#" Inherits="LanraZo.Modules.User.AddUserAuthority" %>
