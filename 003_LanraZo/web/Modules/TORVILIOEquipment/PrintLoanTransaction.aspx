<%@ Page Language="C#" Inherits="LanraZo.Modules.TORVILIOEquipment.PrintLoanTransaction" %>
