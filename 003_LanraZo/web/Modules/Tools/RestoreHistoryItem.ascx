<%@ Control Language="C#" Inherits="LanraZo.Modules.Tools.RestoreHistoryItem" %>
<asp:PlaceHolder id="ItemIsLockedPlaceHolder" runat="server" Visible="false"><p class="error">The page is locked for editing and was not rolled back.</p></asp:PlaceHolder>
<asp:PlaceHolder id="ItemIDAndItemIDForItemHistoryRecordDoNotMatchPlaceHolder" runat="server" Visible="false"><p class="error">That version is not a version of this page.</p></asp:PlaceHolder>
<asp:PlaceHolder id="AnUnknownErrorOccuredWhileRollingBackTheItemPlaceHolder" runat="server" Visible="false"><p class="error">The page could not be rolled back.</p></asp:PlaceHolder>
