<%@ Control Language="C#" Inherits="LanraZo.Modules.Content.GrantLibrarySearch" %>
<h1>Grant library</h1>
<p><label>Field <asp:DropDownList id="FieldDropDownList" runat="server"><asp:ListItem Value="">Any</asp:ListItem><asp:ListItem Value="Health">Health</asp:ListItem><asp:ListItem Value="Education">Education</asp:ListItem></asp:DropDownList></label>
<label>Area <asp:DropDownList id="AreaDropDownList" runat="server"><asp:ListItem Value="">Any</asp:ListItem><asp:ListItem Value="Rural">Rural</asp:ListItem><asp:ListItem Value="Urban">Urban</asp:ListItem></asp:DropDownList></label>
<label>Keywords <asp:TextBox id="GrantKeywordsTextBox" runat="server" /></label> <asp:Button id="SearchButton" runat="server" Text="Search" /></p>
<asp:PlaceHolder id="NoGrantResultsPlaceHolder" runat="server" Visible="false"><p>No grant matches.</p></asp:PlaceHolder>
<ul class="grants"><asp:Repeater id="GrantSearchResultsRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# Eval("Title") %></a><%# FormatSummary((string)Eval("Summary")) %></li></ItemTemplate></asp:Repeater></ul>
