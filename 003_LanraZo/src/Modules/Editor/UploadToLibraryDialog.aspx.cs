/*
 * Uploads a file into a per-section library folder on the web server and reports each outcome
 * through hidden input values rendered with the page. Every request first reads SectionID from the
 * query string into _sectionID; on the first request InitializeLibrary then checks that the
 * section's images and documents folders exist. When the upload button posts back, UploadFile
 * checks the size limit for the target folder kind, refuses server-executable extensions and any
 * path that resolves outside the section's folder, saves the file, and then runs the folder check
 * again.
 */
namespace LanraZo.Modules.Editor {
    using System;
    using System.Configuration;
    using System.IO;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class UploadToLibraryDialog : Page {

        /// <summary>
        /// Convert.ToInt32("-2147483648") also yields this value, so that query string is treated
        /// the same as a missing section.
        /// </summary>
        const int INVALID_SECTIONID 	= int.MinValue;     //invalid id used if section does not exist
        /// <summary>
        /// Matched against the lowercased extension of the saved name, so ".ASPX" and ".Config" are
        /// caught too.
        /// </summary>
        static readonly string[] SERVER_FILE_EXTENSIONS = { ".aspx", ".asmx", ".ashx", ".ascx", ".asax", ".axd", ".config", ".cs", ".master", ".svc" };     //files the server would run rather than serve
        
        int _sectionID;

        protected PlaceHolder CanUploadFilePlaceHolder;
        protected TextBox FileNameTextBox;
        protected HtmlInputFile FileToUpload;
        protected Button UploadButton;
        protected HtmlInputHidden SectionIDHiddenValue;
        protected HtmlInputHidden SectionFolderDoesNotExistHiddenValue;
        protected HtmlInputHidden NewFolderNameHiddenValue;
        protected HtmlInputHidden FileSizeIsToLargeHiddenValue;
        protected HtmlInputHidden FileUploadedSuccessfullyHiddenValue;
        protected HtmlInputHidden FolderToSaveInHiddenValue;
        protected HtmlInputHidden SavedFileNameHiddenValue;
        protected PlaceHolder FileNameAlreadyUsedPlaceHolder;
        protected PlaceHolder PreviewImagePlaceHolder;

        public UploadToLibraryDialog() {
            _sectionID = INVALID_SECTIONID;
        }

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            // The handler is attached here, and ASP.NET raises postback events after OnLoad, so
            // _sectionID is already parsed when UploadFile runs.
            UploadButton.Click += new System.EventHandler(UploadButton_Click);
        }
        
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // Must run before InitializeLibrary and before the click handler, since both build
            // paths from _sectionID.
            GetSectionID();
            if (!IsPostBack)
                InitializeLibrary();
            PreviewImagePlaceHolder.Visible = IsUploadedFileAnImage();
        }

        void InitializeLibrary() {
            // With an invalid id, GetSectionID has already set the "does not exist" flag, so
            // nothing is checked here.
            if (_sectionID != INVALID_SECTIONID) {
                // Check to see if the section folder exists...
                DirectoryInfo imagesDirectoryInfo = new DirectoryInfo(Server.MapPath("/" + ConfigurationSettings.AppSettings["LibraryPath"] + "/" + _sectionID + "/images"));
                DirectoryInfo documentsDirectoryInfo = new DirectoryInfo(Server.MapPath("/" + ConfigurationSettings.AppSettings["LibraryPath"] + "/" + _sectionID + "/documents"));
                // Both folders must exist; if either is missing the flag becomes "true" and
                // SectionIDHiddenValue is left unchanged.
                if (imagesDirectoryInfo.Exists && documentsDirectoryInfo.Exists) {
                    SectionIDHiddenValue.Value = _sectionID.ToString();
                    SectionFolderDoesNotExistHiddenValue.Value = "false";
                } else //directories don't exist yet..
                    SectionFolderDoesNotExistHiddenValue.Value = "true";
            }
        }

        bool IsUploadedFileAnImage() {
            // The comparison ignores case; any other Folder value, or none at all, counts as a
            // document, which also selects the document size limit in UploadFile.
            return Request.QueryString["Folder"] != null && Request.QueryString["Folder"].ToLower() == "images";
        }

        string GetUploadedFileExtension() {
            // For "report.final.pdf" this returns ".pdf", dot included; a name with no dot gives
            // an empty string.
            int extensionIndex = FileToUpload.PostedFile.FileName.LastIndexOf(".");
            if (extensionIndex < 0)
                return string.Empty;
            return FileToUpload.PostedFile.FileName.Substring(extensionIndex);
        }

        void GetSectionID() {
            try {
                // Without a section id the upload area is hidden and the folder is reported
                // missing.
                if (Request.QueryString["SectionID"] == null) {
                    CanUploadFilePlaceHolder.Visible = false;
                    SectionFolderDoesNotExistHiddenValue.Value = "true";
                    _sectionID = INVALID_SECTIONID;
                    return;
                }
                // Non-numeric or out-of-range text makes Convert.ToInt32 throw, and the catch
                // below applies the same handling as a missing id.
                _sectionID = Convert.ToInt32(Request.QueryString["SectionID"]);
            } catch (Exception) {
                CanUploadFilePlaceHolder.Visible = false;
                SectionFolderDoesNotExistHiddenValue.Value = "true";
                _sectionID = INVALID_SECTIONID;
            }
        }

        void UploadButton_Click(object sender, System.EventArgs e) {
            UploadFile();
        }

        string FileUploadPath() {
            // With LibraryPath "lib", section 5, Folder "images", subfolder "a" and name "x.png",
            // this maps "/lib/5/images/a/x.png" to a physical path.
            return Server.MapPath("/" + ConfigurationSettings.AppSettings["LibraryPath"] + "/" + _sectionID + "/" + Request.QueryString["Folder"] + "/" + GetUploadFolder() + FileUploadName());
        }

        string FileUploadName() {
            // A typed name "photo" for an uploaded "cat.jpg" becomes "photo.jpg", while
            // "photo.jpg" stays as typed; with no extension, EndsWith("") is true and the text is
            // used unchanged.
            if (!FileNameTextBox.Text.EndsWith(GetUploadedFileExtension()))
                return FileNameTextBox.Text + GetUploadedFileExtension();
            return FileNameTextBox.Text;
        }

        string GetUploadFolder() {
            // An empty hidden value means the file goes directly into the Folder directory.
            return (FolderToSaveInHiddenValue.Value != string.Empty) ? FolderToSaveInHiddenValue.Value + "/" : string.Empty;
        }

        void UploadFile() {
            // Files over the limit are refused. A server-run extension, or a full path that does
            // not start with the section folder plus a separator, also stops the save. GetFullPath
            // resolves "..", and the trailing separator stops section "50" from passing as a
            // prefix match for section "5".
            if (FileToUpload.PostedFile.ContentLength > (IsUploadedFileAnImage() ? Convert.ToInt32(ConfigurationSettings.AppSettings["MaximumImageSizeInBytes"]) : Convert.ToInt32(ConfigurationSettings.AppSettings["MaximumDocumentSizeInBytes"])))
                FileSizeIsToLargeHiddenValue.Value = "true";
            else if (Array.IndexOf(SERVER_FILE_EXTENSIONS, Path.GetExtension(FileUploadName()).ToLower()) >= 0
                || !Path.GetFullPath(FileUploadPath()).StartsWith(Path.GetFullPath(Server.MapPath("/" + ConfigurationSettings.AppSettings["LibraryPath"] + "/" + _sectionID)) + Path.DirectorySeparatorChar))
                FileUploadedSuccessfullyHiddenValue.Value = "false";     //a file the server would run, or a path out of the section's library, is not saved
            else {
                // The name is stored before the text box is cleared, because FileUploadName reads
                // the text box.
                SavedFileNameHiddenValue.Value = FileUploadName();
                FileToUpload.PostedFile.SaveAs(FileUploadPath());
                FileNameTextBox.Text = string.Empty;
                FileUploadedSuccessfullyHiddenValue.Value = "true";
                FileNameTextBox.Text = string.Empty;
            }
            // OnLoad skips InitializeLibrary on postbacks, so it is run here to refresh the folder
            // flags after the upload.
            InitializeLibrary();
        }
    }
}
