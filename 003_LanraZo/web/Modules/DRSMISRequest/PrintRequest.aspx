<%@ Page Language="C#" Inherits="LanraZo.Modules.DRSMISRequest.PrintRequest" %>
