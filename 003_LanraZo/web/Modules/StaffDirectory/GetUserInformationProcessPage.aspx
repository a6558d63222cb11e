<%@ Page Language="C#" Inherits="LanraZo.Modules.StaffDirectory.GetUserInformationProcessPage" %>
