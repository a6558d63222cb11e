/*
 * Binds .NET calls to a COM object that is reached only through IDispatch. Each member declares
 * the dispatch ID the runtime passes to Invoke, and how its arguments and result are marshaled, so
 * the interface holds no logic or state of its own. Any state shared between calls, and any order
 * in which calls must be made, belongs to the COM object behind the instance and cannot be seen
 * here. Members are not grouped by topic, so a maintainer should match on dispatch ID and
 * signature rather than on position when comparing against the component.
 */
namespace AlnoNo {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport marks the interface as defined by an external COM component, and the Guid is the
    /// interface ID the runtime matches against that component. InterfaceIsIDispatch makes every
    /// call go through IDispatch::Invoke keyed by DispId, not through vtable slots, so reordering
    /// members is harmless but changing a DispId or a parameter type breaks the call at run time,
    /// not at compile time. FHidden hides the interface from type browsers.
    /// </summary>
    [ComImport]
    [Guid("BF18F2A5-8B30-11D3-A95C-00008639BD6E")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DPETOCX {
        /// <summary>
        /// The string crosses as a BSTR allocated by the marshaler for the call. The int result is
        /// the component's value, passed back unchanged.
        /// </summary>
        [PreserveSig]
        [DispId(50)]
        int OpenOutputFile([MarshalAs(UnmanagedType.BStr)] string FileName);

        [PreserveSig]
        [DispId(51)]
        void CloseOutputFile();

        [PreserveSig]
        [DispId(52)]
        int MergeFile([MarshalAs(UnmanagedType.BStr)] string FileName, int StartPage, int EndPage);

        [PreserveSig]
        [DispId(53)]
        int DeleteFile([MarshalAs(UnmanagedType.BStr)] string FileName);

        [PreserveSig]
        [DispId(54)]
        int AddLogo([MarshalAs(UnmanagedType.BStr)] string LogoFileName, short Background);

        [PreserveSig]
        [DispId(55)]
        short OpenInputFile([MarshalAs(UnmanagedType.BStr)] string InputFileName);

        /// <summary>
        /// The count is a 16-bit short, so the largest count this signature can carry is 32767.
        /// </summary>
        [PreserveSig]
        [DispId(56)]
        short CountFormFields();

        /// <summary>
        /// The BSTR the component returns is copied into a managed string and then freed by the
        /// marshaler, so the caller owns only the managed copy. The index is a short, like the
        /// CountFormFields result it is paired with by type.
        /// </summary>
        [PreserveSig]
        [DispId(57)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFormFieldData(short FieldNum);

        [PreserveSig]
        [DispId(58)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFormFieldName(short FieldNum);

        [PreserveSig]
        [DispId(59)]
        int CopyForm(short FirstPage, short LastPage);

        [PreserveSig]
        [DispId(60)]
        void SetInfo([MarshalAs(UnmanagedType.BStr)] string Title, [MarshalAs(UnmanagedType.BStr)] string Subject, [MarshalAs(UnmanagedType.BStr)] string Author, [MarshalAs(UnmanagedType.BStr)] string Keywords);

        [PreserveSig]
        [DispId(61)]
        int GetPDFInfo([MarshalAs(UnmanagedType.BStr)] string FileName);

        [PreserveSig]
        [DispId(62)]
        int NumPages([MarshalAs(UnmanagedType.BStr)] string FileName);

        [PreserveSig]
        [DispId(63)]
        short SetFont([MarshalAs(UnmanagedType.BStr)] string FontName, short FontSize);

        /// <summary>
        /// Coordinates are 16-bit. A value such as 40000 needs an explicit cast in C#, and
        /// unchecked it wraps to 40000 − 65536 = −25536, so out-of-range positions arrive at the
        /// component silently altered.
        /// </summary>
        [PreserveSig]
        [DispId(64)]
        void PrintText(short X, short Y, [MarshalAs(UnmanagedType.BStr)] string Text);

        /// <summary>
        /// GreyLevel is a 32-bit float. The rectangle uses the same short X, Y, Width, Height shape
        /// as SetHeaderGreyBar.
        /// </summary>
        [PreserveSig]
        [DispId(65)]
        void GreyBar(short X, short Y, short Width, short Height, float GreyLevel);

        [PreserveSig]
        [DispId(66)]
        void LineWidth(float Width);

        [PreserveSig]
        [DispId(67)]
        void MoveTo(short X, short Y);

        [PreserveSig]
        [DispId(68)]
        void DrawTo(short X, short Y);

        [PreserveSig]
        [DispId(69)]
        void NewPage();

        /// <summary>
        /// Has the same signature as SetFont, including the short result. The header members from
        /// here on mirror the body-drawing members one by one in shape.
        /// </summary>
        [PreserveSig]
        [DispId(70)]
        short SetHeaderFont([MarshalAs(UnmanagedType.BStr)] string FontName, short FontSize);

        [PreserveSig]
        [DispId(71)]
        void SetHeaderHLine(short X1, short X2, short Y, float Width);

        [PreserveSig]
        [DispId(72)]
        void SetHeaderGreyBar(short X, short Y, short Width, short Height, float GreyLevel);

        [PreserveSig]
        [DispId(73)]
        void ClearHeaderInfo();

        [PreserveSig]
        [DispId(74)]
        void PrintLogo();

        [PreserveSig]
        [DispId(75)]
        void SetHeaderVLine(short Y1, short Y2, short X, float Width);

        [PreserveSig]
        [DispId(76)]
        void SetHeaderText(short X, short Y, [MarshalAs(UnmanagedType.BStr)] string Text);

        [PreserveSig]
        [DispId(77)]
        void SetHeaderWPgNbr(short X, short Y, [MarshalAs(UnmanagedType.BStr)] string Text, int FirstPageNbr);

        /// <summary>
        /// DateTime crosses as an OLE Automation DATE, the same conversion as DateTime.ToOADate.
        /// DateTimeKind is not carried, and a value coming back the other way arrives with Kind
        /// Unspecified.
        /// </summary>
        [PreserveSig]
        [DispId(78)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ToPDFDate(DateTime InDate);

        /// <summary>
        /// The reverse direction: a BSTR goes in and a DATE comes back, converted to DateTime as
        /// DateTime.FromOADate would.
        /// </summary>
        [PreserveSig]
        [DispId(79)]
        DateTime FromPDFDate([MarshalAs(UnmanagedType.BStr)] string InDate);

        [PreserveSig]
        [DispId(80)]
        int GetBoundingBox([MarshalAs(UnmanagedType.BStr)] string FileName, int PageNbr);

        [PreserveSig]
        [DispId(81)]
        void SetFormFieldData([MarshalAs(UnmanagedType.BStr)] string FieldName, [MarshalAs(UnmanagedType.BStr)] string FieldData, short LeaveReadOnlyFlag);

        [PreserveSig]
        [DispId(82)]
        void SetRegistrationCode([MarshalAs(UnmanagedType.BStr)] string UserString, [MarshalAs(UnmanagedType.BStr)] string LicenseKey);

        [PreserveSig]
        [DispId(83)]
        void SetTextRotation(short RotationAngle);

        [PreserveSig]
        [DispId(84)]
        void ResetTextColor();

        /// <summary>
        /// Takes four short components. The same four-short shape recurs in the header, stroke and
        /// flattened color members, so arguments must be passed in the order red, green, blue,
        /// greyscale.
        /// </summary>
        [PreserveSig]
        [DispId(85)]
        void SetTextColor(short AmountRed, short AmountGreen, short AmountBlue, short Greyscale);

        [PreserveSig]
        [DispId(86)]
        void SetHeaderRotation(short RotationAngle);

        [PreserveSig]
        [DispId(87)]
        void SetHeaderTextColor(short AmountRed, short AmountGreen, short AmountBlue, short Greyscale);

        [PreserveSig]
        [DispId(88)]
        void ResetHeaderTextColor();

        [PreserveSig]
        [DispId(89)]
        void SetHeaderTextBackground(short UseBackground);

        [PreserveSig]
        [DispId(90)]
        void SetOutputRotation(short Rotation);

        /// <summary>
        /// PersistRatio is a 32-bit int, not a bool. Whatever value the caller passes reaches the
        /// component unchanged.
        /// </summary>
        [PreserveSig]
        [DispId(91)]
        int PrintJPEG([MarshalAs(UnmanagedType.BStr)] string FileName, short X, short Y, short Width, short Height, int PersistRatio);

        [PreserveSig]
        [DispId(92)]
        int SetHeaderJPEG([MarshalAs(UnmanagedType.BStr)] string FileName, short X, short Y, short Width, short Height, int PersistRatio);

        [PreserveSig]
        [DispId(93)]
        void SetInputPasswords([MarshalAs(UnmanagedType.BStr)] string UserPassword, [MarshalAs(UnmanagedType.BStr)] string OwnerPassword);

        /// <summary>
        /// Both passwords travel as plain BSTRs. The four permission values are 32-bit ints in the
        /// order print, edit, copy, modify.
        /// </summary>
        [PreserveSig]
        [DispId(94)]
        void SetOutputSecurity([MarshalAs(UnmanagedType.BStr)] string UserPassword, [MarshalAs(UnmanagedType.BStr)] string OwnerPassword, int CanPrint, int CanEdit, int CanCopy, int CanModify);

        [PreserveSig]
        [DispId(95)]
        int EncryptFile([MarshalAs(UnmanagedType.BStr)] string InputFileName, [MarshalAs(UnmanagedType.BStr)] string OutputFileName, [MarshalAs(UnmanagedType.BStr)] string UserPassword, [MarshalAs(UnmanagedType.BStr)] string OwnerPassword, int CanPrint, int CanEdit, int CanCopy, int CanModify);

        [PreserveSig]
        [DispId(96)]
        int DecryptFile([MarshalAs(UnmanagedType.BStr)] string InputFileName, [MarshalAs(UnmanagedType.BStr)] string OutputFileName, [MarshalAs(UnmanagedType.BStr)] string UserPassword, [MarshalAs(UnmanagedType.BStr)] string OwnerPassword);

        /// <summary>
        /// The three BSTR parameters are positional. Swapping InputFileName and OutputFileName
        /// still compiles, because all are strings.
        /// </summary>
        [PreserveSig]
        [DispId(97)]
        int LinearizeFile([MarshalAs(UnmanagedType.BStr)] string InputFileName, [MarshalAs(UnmanagedType.BStr)] string OutputFileName, [MarshalAs(UnmanagedType.BStr)] string UserPassword);

        [PreserveSig]
        [DispId(98)]
        int TIFFToPDF([MarshalAs(UnmanagedType.BStr)] string ImageFileName, [MarshalAs(UnmanagedType.BStr)] string PDFFileName);

        [PreserveSig]
        [DispId(99)]
        int JPEGToPDF([MarshalAs(UnmanagedType.BStr)] string ImageFileName, [MarshalAs(UnmanagedType.BStr)] string PDFFileName);

        [PreserveSig]
        [DispId(100)]
        int PrintTIFF([MarshalAs(UnmanagedType.BStr)] string FileName, short X, short Y, short Width, short Height, int PersistRatio);

        [PreserveSig]
        [DispId(101)]
        int SetHeaderTIFF([MarshalAs(UnmanagedType.BStr)] string FileName, short X, short Y, short Width, short Height, int PersistRatio);

        /// <summary>
        /// Returns void, so nothing in this signature reports whether the named field existed.
        /// </summary>
        [PreserveSig]
        [DispId(102)]
        void DeleteFormField([MarshalAs(UnmanagedType.BStr)] string FieldName);

        [PreserveSig]
        [DispId(103)]
        void ResetFormFields();

        /// <summary>
        /// The answer comes back as a 32-bit int rather than a bool. A caller has to compare it
        /// against the component's own values.
        /// </summary>
        [PreserveSig]
        [DispId(104)]
        int IsFileLinearized([MarshalAs(UnmanagedType.BStr)] string FileName);

        [PreserveSig]
        [DispId(105)]
        void CloseInputFile();

        [PreserveSig]
        [DispId(106)]
        void AddPostscriptComment([MarshalAs(UnmanagedType.BStr)] string PostscriptComment);

        [PreserveSig]
        [DispId(107)]
        void ForceHeaderColorReset();

        [PreserveSig]
        [DispId(108)]
        void ForceColorReset();

        /// <summary>
        /// As with the other BSTR results, the marshaler frees the native string after copying it.
        /// </summary>
        [PreserveSig]
        [DispId(109)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetUniqueFileName();

        [PreserveSig]
        [DispId(110)]
        void SetTextFillMode(short FillMode);

        [PreserveSig]
        [DispId(111)]
        void SetHeaderTextFillMode(short FillMode);

        [PreserveSig]
        [DispId(112)]
        void SetHeaderTextStrokeColor(short AmountRed, short AmountGreen, short AmountBlue, short Greyscale);

        [PreserveSig]
        [DispId(113)]
        void SetTextStrokeColor(short AmountRed, short AmountGreen, short AmountBlue, short Greyscale);

        /// <summary>
        /// The IDispatch result becomes a runtime callable wrapper typed as object. Its members can
        /// be reached only late-bound, for example through dynamic, because no interface type is
        /// bound to it.
        /// </summary>
        [PreserveSig]
        [DispId(114)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Text2PDFObject();

        [PreserveSig]
        [DispId(115)]
        void DeleteText2PDFObject();

        [PreserveSig]
        [DispId(116)]
        void SetFlattenedFont([MarshalAs(UnmanagedType.BStr)] string FontName, short FontSize);

        [PreserveSig]
        [DispId(117)]
        void SetFlattenedRotation(short Degrees);

        /// <summary>
        /// Nine shorts in a fixed order: four fill components, the fill mode, then four stroke
        /// components. A shifted argument still compiles, since all are the same type.
        /// </summary>
        [PreserveSig]
        [DispId(118)]
        void SetFlattenedColorInfo(short AmountRed, short AmountGreen, short AmountBlue, short AmountGreyscale, short FillMode, short AmountStrokeRed, short AmountStrokeGreen, short AmountStrokeBlue, short AmountStrokeGreyscale);

        [PreserveSig]
        [DispId(119)]
        int ImageToPDF([MarshalAs(UnmanagedType.BStr)] string ImageFileName, [MarshalAs(UnmanagedType.BStr)] string PDFFileName);

        [PreserveSig]
        [DispId(120)]
        int SetHeaderImage([MarshalAs(UnmanagedType.BStr)] string ImageFileName, short X, short Y, short Width, short Height, int PersistRatio);

        [PreserveSig]
        [DispId(121)]
        int PrintImage([MarshalAs(UnmanagedType.BStr)] string ImageFileName, short X, short Y, short Width, short Height, int PersistRatio);

        /// <summary>
        /// The result is marshaled from a VARIANT, so its managed type depends on the VARIANT type
        /// the component sets. A VT_ARRAY|VT_UI1 result, for example, becomes a byte[].
        /// </summary>
        [PreserveSig]
        [DispId(122)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object BinaryImage();

        /// <summary>
        /// The connection string, user ID and password are passed as separate BSTRs.
        /// AddRelatedQuery takes the same five parameters plus a trailing MultiRows int.
        /// </summary>
        [PreserveSig]
        [DispId(123)]
        void SetMasterQuery([MarshalAs(UnmanagedType.BStr)] string ConnectionString, [MarshalAs(UnmanagedType.BStr)] string UserID, [MarshalAs(UnmanagedType.BStr)] string Password, int Options, [MarshalAs(UnmanagedType.BStr)] string QueryString);

        [PreserveSig]
        [DispId(124)]
        void AddRelatedQuery([MarshalAs(UnmanagedType.BStr)] string ConnectionString, [MarshalAs(UnmanagedType.BStr)] string UserID, [MarshalAs(UnmanagedType.BStr)] string Password, int Options, [MarshalAs(UnmanagedType.BStr)] string QueryString, int MultiRows);

        [PreserveSig]
        [DispId(125)]
        void UseMapFile([MarshalAs(UnmanagedType.BStr)] string PathToMapFile);

        /// <summary>
        /// MultiPage is a 32-bit int flag. The int result is passed back unchanged.
        /// </summary>
        [PreserveSig]
        [DispId(126)]
        int DBToForm(int MultiPage);

        [PreserveSig]
        [DispId(127)]
        void ClearQueries();

        [PreserveSig]
        [DispId(128)]
        void SetDBInputTemplate([MarshalAs(UnmanagedType.BStr)] string InputPDFPath);

        [PreserveSig]
        [DispId(129)]
        void SetDBMultiRowSeparator([MarshalAs(UnmanagedType.BStr)] string MultiRowSeparator);

        [PreserveSig]
        [DispId(130)]
        void SetDefaultDBMergeFlag(short DefaultMergeFlag);

        [PreserveSig]
        [DispId(131)]
        int LoadDBMapFile([MarshalAs(UnmanagedType.BStr)] string PathToMapFile);

        /// <summary>
        /// The page number is 32-bit while the placement box, the rotation and the result are
        /// 16-bit shorts. Only the page can exceed 32767.
        /// </summary>
        [PreserveSig]
        [DispId(132)]
        short StitchPDF([MarshalAs(UnmanagedType.BStr)] string FileName, int PageNumber, short X, short Y, short Width, short Height, short Rotation);

        [PreserveSig]
        [DispId(133)]
        int IsFingerprintValid([MarshalAs(UnmanagedType.BStr)] string FileName);

        [PreserveSig]
        [DispId(134)]
        void WriteFingerprint([MarshalAs(UnmanagedType.BStr)] string FileName);

        /// <summary>
        /// Both delimiters are passed as whole strings, so multi-character delimiters are not ruled
        /// out by the signature. LeaveReadOnlyFlag has the same short type as in SetFormFieldData.
        /// </summary>
        [PreserveSig]
        [DispId(135)]
        void ParseDataStream([MarshalAs(UnmanagedType.BStr)] string DataStream, [MarshalAs(UnmanagedType.BStr)] string ValueDelimiter, [MarshalAs(UnmanagedType.BStr)] string FieldDelimiter, short LeaveReadOnlyFlag);

        [PreserveSig]
        [DispId(136)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFormFieldDataByName([MarshalAs(UnmanagedType.BStr)] string FieldName);

        [PreserveSig]
        [DispId(137)]
        void ClearLogosAndImages();

        /// <summary>
        /// The CMYK variants keep the four-short shape of the RGB-plus-greyscale members. Only the
        /// meaning of each position changes, so the two families cannot be told apart by type.
        /// </summary>
        [PreserveSig]
        [DispId(138)]
        void SetHeaderTextColorCMYK(short AmountCyan, short AmountMagenta, short AmountYellow, short AmountBlack);

        [PreserveSig]
        [DispId(139)]
        void SetHeaderTextStrokeColorCMYK(short AmountCyan, short AmountMagenta, short AmountYellow, short AmountBlack);

        [PreserveSig]
        [DispId(140)]
        void SetTextColorCMYK(short AmountCyan, short AmountMagenta, short AmountYellow, short AmountBlack);

        [PreserveSig]
        [DispId(141)]
        void SetTextStrokeColorCMYK(short AmountCyan, short AmountMagenta, short AmountYellow, short AmountBlack);

        [PreserveSig]
        [DispId(142)]
        void SetFlattenedColorInfoCMYK(short AmountCyan, short AmountMagenta, short AmountYellow, short AmountBlack, short FillMode, short AmountStrokeCyan, short AmountStrokeMagenta, short AmountStrokeYellow, short AmountStrokeBlack);

        [PreserveSig]
        [DispId(143)]
        void SetOutputCropBox(double lowerLeftX, double lowerLeftY, double upperRightX, short upperRightY);

        /// <summary>
        /// The trim, art and bleed boxes take four doubles, given as lower-left and upper-right
        /// corners. This allows fractional coordinates, unlike the short-based drawing calls.
        /// </summary>
        [PreserveSig]
        [DispId(144)]
        void SetOutputTrimBox(double lowerLeftX, double lowerLeftY, double upperRightX, double upperRightY);

        [PreserveSig]
        [DispId(145)]
        void SetOutputArtBox(double lowerLeftX, double lowerLeftY, double upperRightX, double upperRightY);

        [PreserveSig]
        [DispId(146)]
        void SetOutputBleedBox(double lowerLeftX, double lowerLeftY, double upperRightX, double upperRightY);

        /// <summary>
        /// The width comes back as a 32-bit float. The header variant below has the same shape.
        /// </summary>
        [PreserveSig]
        [DispId(147)]
        float GetTextWidth([MarshalAs(UnmanagedType.BStr)] string TextString);

        [PreserveSig]
        [DispId(148)]
        float GetHeaderTextWidth([MarshalAs(UnmanagedType.BStr)] string TextString);

        /// <summary>
        /// Sits out of numeric order at DispId 169. Position does not matter because dispatch binds
        /// by ID. SpecialName with the get_ name matches a two-argument property getter in the type
        /// library, but C# calls it as an ordinary method. The result is an IDispatch wrapper like
        /// Text2PDFObject's.
        /// </summary>
        [PreserveSig]
        [SpecialName]
        [DispId(169)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object get_FieldInfo([MarshalAs(UnmanagedType.BStr)] string FieldName, short Instance);

        /// <summary>
        /// PageNbr is 32-bit, while the link rectangle, from lower-left to upper-right, is made of
        /// shorts. URL crosses as a BSTR.
        /// </summary>
        [PreserveSig]
        [DispId(149)]
        void AddHyperlink(int PageNbr, short LLX, short LLY, short URX, short URY, [MarshalAs(UnmanagedType.BStr)] string URL, short Style);

        [PreserveSig]
        [DispId(150)]
        void AddExternalLink(int PageNbr, short LLX, short LLY, short URX, short URY, [MarshalAs(UnmanagedType.BStr)] string FileName, int DestPage, short X, short Y, short Style);

        /// <summary>
        /// Shares the rectangle and Style parameters with the other Add*Link members. It differs
        /// only in taking a destination page and point within the same file.
        /// </summary>
        [PreserveSig]
        [DispId(151)]
        void AddInternalLink(int PageNbr, short LLX, short LLY, short URX, short URY, int DestPage, short X, short Y, short Style);

        [PreserveSig]
        [DispId(152)]
        void AddLaunchLink(int PageNbr, short LLX, short LLY, short URX, short URY, [MarshalAs(UnmanagedType.BStr)] string Command, short Style);

        [PreserveSig]
        [DispId(153)]
        void AddLaunchBookmark([MarshalAs(UnmanagedType.BStr)] string BookmarkText, [MarshalAs(UnmanagedType.BStr)] string Command);

        /// <summary>
        /// Takes a destination page and point of the same types as AddInternalLink, but no
        /// rectangle or style.
        /// </summary>
        [PreserveSig]
        [DispId(154)]
        void AddInternalLinkBookmark([MarshalAs(UnmanagedType.BStr)] string BookmarkText, int DestPage, short X, short Y);

        [PreserveSig]
        [DispId(155)]
        void AddExternalLinkBookmark([MarshalAs(UnmanagedType.BStr)] string BookmarkText, [MarshalAs(UnmanagedType.BStr)] string FileName, int DestPage, short X, short Y);

        [PreserveSig]
        [DispId(156)]
        void AddURLBookmark([MarshalAs(UnmanagedType.BStr)] string BookmarkText, [MarshalAs(UnmanagedType.BStr)] string URL);

        /// <summary>
        /// This and GotoPreviousBookmarkLevel take no arguments. Their effect can only be on state
        /// held inside the component.
        /// </summary>
        [PreserveSig]
        [DispId(157)]
        void GotoNextBookmarkLevel();

        [PreserveSig]
        [DispId(158)]
        void GotoPreviousBookmarkLevel();

        [PreserveSig]
        [DispId(159)]
        void AddTextBookmark([MarshalAs(UnmanagedType.BStr)] string BookmarkText);

        [PreserveSig]
        [DispId(160)]
        void OEMString([MarshalAs(UnmanagedType.BStr)] string Param1, [MarshalAs(UnmanagedType.BStr)] string Param2, [MarshalAs(UnmanagedType.BStr)] string Param3);

        [PreserveSig]
        [DispId(161)]
        void SetViewerPreferences(int HideToolbar, int HideMenubar, int HideWindowUI, int FitWindow, int CenterWindow);

        /// <summary>
        /// Returns a 32-bit int. The file name crosses as a BSTR.
        /// </summary>
        [PreserveSig]
        [DispId(162)]
        int SaveMemoryToDisk([MarshalAs(UnmanagedType.BStr)] string FileName);

        /// <summary>
        /// The first six parameters match SetOutputSecurity in order and type. The four extra
        /// permission ints are appended, so code moving between the two keeps its leading arguments
        /// aligned.
        /// </summary>
        [PreserveSig]
        [DispId(163)]
        void SetOutputSecurity128([MarshalAs(UnmanagedType.BStr)] string UserPassword, [MarshalAs(UnmanagedType.BStr)] string OwnerPassword, int CanPrint, int CanEdit, int CanCopy, int CanModify, int CanFillInFormFields, int CanMakeAccessible, int CanAssemble, int CanReproduce);

        /// <summary>
        /// Likewise extends EncryptFile with the same four appended permission ints after its
        /// original eight parameters.
        /// </summary>
        [PreserveSig]
        [DispId(164)]
        int EncryptFile128([MarshalAs(UnmanagedType.BStr)] string InputFileName, [MarshalAs(UnmanagedType.BStr)] string OutputFileName, [MarshalAs(UnmanagedType.BStr)] string UserPassword, [MarshalAs(UnmanagedType.BStr)] string OwnerPassword, int CanPrint, int CanEdit, int CanCopy, int CanModify, int CanFillInFormFields, int CanMakeAccessible, int CanAssemble, int CanReproduce);

        /// <summary>
        /// Unlike the short-based drawing members, the font size, position and box here are floats.
        /// Alignment is a short.
        /// </summary>
        [PreserveSig]
        [DispId(165)]
        void SetHeaderMultilineText([MarshalAs(UnmanagedType.BStr)] string FontName, float FontSize, float X, float Y, float Width, float Height, [MarshalAs(UnmanagedType.BStr)] string Text, short Alignment);

        /// <summary>
        /// Same signature as SetHeaderMultilineText, so a call can be switched between header and
        /// body by name alone.
        /// </summary>
        [PreserveSig]
        [DispId(166)]
        void PrintMultilineText([MarshalAs(UnmanagedType.BStr)] string FontName, float FontSize, float X, float Y, float Width, float Height, [MarshalAs(UnmanagedType.BStr)] string Text, short Alignment);

        /// <summary>
        /// The page number is 32-bit, but the rotation comes back as a short.
        /// </summary>
        [PreserveSig]
        [DispId(167)]
        short GetInputPageRotation(int PageNumber);

        /// <summary>
        /// DispId −552 is the standard dispatch ID reserved for an ActiveX control's About box.
        /// </summary>
        [PreserveSig]
        [DispId(-552)]
        void AboutBox();
    }
}
