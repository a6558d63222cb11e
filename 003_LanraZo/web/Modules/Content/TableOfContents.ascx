<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.TableOfContents" %>
<div class="tableOfContents"><h2>Contents</h2><ul><asp:Literal id="TableOfContentsLiteral" runat="server" EnableViewState="false" /></ul></div>
