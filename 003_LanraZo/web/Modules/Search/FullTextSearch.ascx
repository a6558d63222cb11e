<%@ Control Language="C#" Inherits="LanraZo.Modules.Search.FullTextSearch" %>
<h1>Search</h1>
<p><asp:TextBox id="SearchTextBox" runat="server" /> <asp:Button id="SearchButton" runat="server" Text="Search" /></p>
<p><label>In <lz:CachedDropDownList id="SectionDropDownList" runat="server" /></label>
<asp:CheckBox id="SearchContentCheckBox" runat="server" Checked="true" Text="Pages" /> <asp:CheckBox id="SearchNewsCheckBox" runat="server" Checked="true" Text="News" /> <asp:CheckBox id="SearchEventsCheckBox" runat="server" Checked="true" Text="Events" />
<label>Posted from <asp:TextBox id="StartDateTextBox" runat="server" /></label> <label>to <asp:TextBox id="EndDateTextBox" runat="server" /></label></p>
<p><label>Or find a person <input type="text" name="QuickSearch" /></label> <input type="submit" name="SearchStaff" value="Search the staff directory" /></p>
<asp:PlaceHolder id="NoMatchesPlaceHolder" runat="server" Visible="false"><p>Nothing matches your search.</p></asp:PlaceHolder>
<ul class="bestMatches"><asp:Repeater id="BestMatchesRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# Eval("Title") %></a> <%# FormatDateAndType((string)Eval("SectionName"), (DateTime)Eval("PostDate"), (int)Eval("ItemTypeID")) %><%# FormatSummary((string)Eval("Summary")) %></li></ItemTemplate></asp:Repeater></ul>
<p><asp:Button id="SearchForMoreMatchesButton" runat="server" Text="More matches" Visible="false" /></p>
<ul class="moreMatches"><asp:Repeater id="MoreMatchesRepeater" runat="server" EnableViewState="false"><ItemTemplate><li><a href="page.aspx?item=<%# Eval("ItemID") %>"><%# Eval("Title") %></a> <%# FormatDateAndType((string)Eval("SectionName"), (DateTime)Eval("PostDate"), (int)Eval("ItemTypeID")) %><%# FormatSummary((string)Eval("Summary")) %></li></ItemTemplate></asp:Repeater></ul>
