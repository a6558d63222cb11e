<%@ Control Language="C#" Inherits="LanraZo.Modules.TORVILIOEquipment.DownloadDatabase" %>
