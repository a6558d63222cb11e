<%@ Control Language="C#" Inherits="LanraZo.Modules.Survey.StaffSurvey" %>
<h1>Staff survey</h1>
<asp:PlaceHolder id="NotSavedPlaceHolder" runat="server" Visible="false" EnableViewState="false"><p class="error">Your answers could not be saved.  Please try again.</p></asp:PlaceHolder>
<p>Your office<br /><asp:TextBox id="Office" runat="server" MaxLength="100" /></p>
<p>How satisfied are you with the intranet?<br /><asp:RadioButtonList id="Satisfaction" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem>Very satisfied</asp:ListItem><asp:ListItem Selected="True">Satisfied</asp:ListItem><asp:ListItem>Unsatisfied</asp:ListItem></asp:RadioButtonList></p>
<p>Suggestions<br /><asp:TextBox id="Suggestions" runat="server" TextMode="MultiLine" /></p>
<p><asp:Button id="SubmitButton" runat="server" Text="Submit" /> <asp:Button id="CancelButton" runat="server" Text="Cancel" /> <asp:Button id="DeleteButton" runat="server" Text="Delete" /></p>
