<%@ Page Language="C#" Inherits="LanraZo.Modules.Editor.UploadToLibraryDialog" %>
<!DOCTYPE html>
<html>
<head><title>Upload to the library</title></head>
<body onload="if (window.opener &amp;&amp; document.getElementById('FileUploadedSuccessfullyHiddenValue').value == 'true') window.opener.location.reload();">
<form id="UploadForm" runat="server" enctype="multipart/form-data">
<input type="hidden" id="SectionIDHiddenValue" runat="server" />
<input type="hidden" id="SectionFolderDoesNotExistHiddenValue" runat="server" />
<input type="hidden" id="FileSizeIsToLargeHiddenValue" runat="server" />
<input type="hidden" id="FileUploadedSuccessfullyHiddenValue" runat="server" />
<input type="hidden" id="FolderToSaveInHiddenValue" runat="server" />
<input type="hidden" id="SavedFileNameHiddenValue" runat="server" />
<asp:PlaceHolder id="CanUploadFilePlaceHolder" runat="server">
<p><label>File <input type="file" id="FileToUpload" runat="server" /></label></p>
<p><label>Save as <asp:TextBox id="FileNameTextBox" runat="server" /></label> <asp:Button id="UploadButton" runat="server" Text="Upload" /></p>
<asp:PlaceHolder id="PreviewImagePlaceHolder" runat="server"><p>Images are shown in the library once uploaded.</p></asp:PlaceHolder>
</asp:PlaceHolder>
</form>
</body>
</html>
