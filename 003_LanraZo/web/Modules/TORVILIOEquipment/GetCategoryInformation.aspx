<%@ Page Language="C#" Inherits="LanraZo.Modules.TORVILIOEquipment.GetCategoryInformation" %>
