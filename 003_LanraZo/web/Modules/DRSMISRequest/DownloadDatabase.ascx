<%@ Control Language="C#" Inherits="LanraZo.Modules.DRSMISRequest.DownloadDatabase" %>
