<%@ Control Language="C#" Inherits="LanraZo.Modules.Error.PageErrors" %>
<ul class="error"><asp:Repeater id="PageErrorsRepeater" runat="server"><ItemTemplate><li><%# ((System.Web.UI.WebControls.BaseValidator)Container.DataItem).ErrorMessage %></li></ItemTemplate></asp:Repeater></ul>
