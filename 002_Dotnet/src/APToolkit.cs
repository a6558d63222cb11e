/*
 * Declares a managed runtime-callable wrapper for a creatable COM control. Constructing the class
 * makes the runtime create the COM object registered under the Guid. Each member is an extern stub
 * with no managed body, and the runtime routes each call to that object by its dispatch ID. The
 * class has no fields, so any state that links one call to the next, and any order of calls the
 * members need, lives inside the COM object and not here. Strings cross as BSTRs, and whole
 * numbers cross as 16-bit short or 32-bit int. Events raised by the control arrive through the
 * source interface named in ComSourceInterfaces, which the class also implements as an event
 * interface.
 */
namespace AlnoNo
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport together with Guid makes `new APToolkit()` activate the COM class with that CLSID.
    /// FCanCreate and FControl flag it as creatable and as a control. The ComSourceInterfaces
    /// string is a list of names separated and ended by null characters, and it holds a single
    /// entry here. ClassInterfaceType.None stops a class interface from being generated, so outside
    /// clients reach these members only through the interfaces listed on the class.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl), ComSourceInterfaces("AlnoNo._DPETOCXEvents\0\0"), ClassInterface(ClassInterfaceType.None), Guid("BF18F2A7-8B30-11D3-A95C-00008639BD6E")]
    public class APToolkit : _DPETOCX, PETOCX, _DPETOCXEvents_Event
    {
        /// <summary>
        /// Dispatch IDs start at 50 and rise by one per member. The ID, not the member's position
        /// in the class, identifies which COM member is invoked. The int result comes straight from
        /// the COM object, with no managed check or exception wrapped around it.
        /// </summary>
        [DispId(50), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int OpenOutputFile([MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// Returns void, so this call gives a caller no status back through the wrapper.
        /// </summary>
        [DispId(51), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void CloseOutputFile();
        /// <summary>
        /// StartPage and EndPage are 32-bit ints here, while CopyForm takes its page bounds as
        /// shorts.
        /// </summary>
        [DispId(52), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int MergeFile([MarshalAs(UnmanagedType.BStr)] string FileName, int StartPage, int EndPage);
        [DispId(53), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int DeleteFile([MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// Background is a 16-bit short rather than a bool, so callers pass a number, and the COM
        /// object decides which values it accepts.
        /// </summary>
        [DispId(54), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int AddLogo([MarshalAs(UnmanagedType.BStr)] string LogoFileName, short Background);
        /// <summary>
        /// Returns a short, while OpenOutputFile returns an int, so code comparing the two results
        /// must allow for the different widths.
        /// </summary>
        [DispId(55), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short OpenInputFile([MarshalAs(UnmanagedType.BStr)] string InputFileName);
        /// <summary>
        /// The short return type caps any count reported through this call at 32767.
        /// </summary>
        [DispId(56), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short CountFormFields();
        /// <summary>
        /// The returned BSTR is copied into a managed string, and the interop marshaller then frees
        /// the native copy. The caller owns no unmanaged memory afterwards.
        /// </summary>
        [DispId(57), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetFormFieldData(short FieldNum);
        [DispId(58), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetFormFieldName(short FieldNum);
        /// <summary>
        /// The page bounds are shorts, so pages above 32767 cannot be passed here, unlike
        /// MergeFile's int range.
        /// </summary>
        [DispId(59), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int CopyForm(short FirstPage, short LastPage);
        /// <summary>
        /// All four arguments are strings in the fixed order Title, Subject, Author, Keywords.
        /// Swapping two of them still compiles, and the values simply land in the wrong slot.
        /// </summary>
        [DispId(60), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetInfo([MarshalAs(UnmanagedType.BStr)] string Title, [MarshalAs(UnmanagedType.BStr)] string Subject, [MarshalAs(UnmanagedType.BStr)] string Author, [MarshalAs(UnmanagedType.BStr)] string Keywords);
        [DispId(61), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetPDFInfo([MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// Takes a file name directly, so it does not need OpenInputFile to be called first through
        /// this wrapper.
        /// </summary>
        [DispId(62), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int NumPages([MarshalAs(UnmanagedType.BStr)] string FileName);
        [DispId(63), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short SetFont([MarshalAs(UnmanagedType.BStr)] string FontName, short FontSize);
        /// <summary>
        /// X and Y are shorts, so positions are whole units from -32768 to 32767. Fractional
        /// positions are only possible through the float-based PrintMultilineText.
        /// </summary>
        [DispId(64), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void PrintText(short X, short Y, [MarshalAs(UnmanagedType.BStr)] string Text);
        /// <summary>
        /// The rectangle is given in whole short units, while GreyLevel is a float, so the shade
        /// can be set finer than the geometry.
        /// </summary>
        [DispId(65), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void GreyBar(short X, short Y, short Width, short Height, float GreyLevel);
        [DispId(66), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void LineWidth(float Width);
        /// <summary>
        /// MoveTo and DrawTo take the same short pair. LineWidth, just above, takes a float, so
        /// stroke width is not limited to whole units.
        /// </summary>
        [DispId(67), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void MoveTo(short X, short Y);
        [DispId(68), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void DrawTo(short X, short Y);
        [DispId(69), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void NewPage();
        /// <summary>
        /// Mirrors the SetFont signature under its own dispatch ID. Body settings and header
        /// settings are therefore separate calls, and setting one does not pass through the other
        /// in this wrapper.
        /// </summary>
        [DispId(70), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short SetHeaderFont([MarshalAs(UnmanagedType.BStr)] string FontName, short FontSize);
        /// <summary>
        /// The horizontal rule takes two X ends and one Y. SetHeaderVLine below flips this to two Y
        /// ends and one X.
        /// </summary>
        [DispId(71), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetHeaderHLine(short X1, short X2, short Y, float Width);
        [DispId(72), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetHeaderGreyBar(short X, short Y, short Width, short Height, float GreyLevel);
        [DispId(73), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void ClearHeaderInfo();
        [DispId(74), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void PrintLogo();
        [DispId(75), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetHeaderVLine(short Y1, short Y2, short X, float Width);
        [DispId(76), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetHeaderText(short X, short Y, [MarshalAs(UnmanagedType.BStr)] string Text);
        /// <summary>
        /// FirstPageNbr is a 32-bit int, while the text position stays in short units.
        /// </summary>
        [DispId(77), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetHeaderWPgNbr(short X, short Y, [MarshalAs(UnmanagedType.BStr)] string Text, int FirstPageNbr);
        /// <summary>
        /// By default a DateTime is marshalled to COM as an OLE Automation DATE, which is a double
        /// day count. DateTime.Kind is not carried across, so local and UTC values reach the COM
        /// object alike.
        /// </summary>
        [DispId(78), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ToPDFDate(DateTime InDate);
        /// <summary>
        /// The DATE coming back is converted to a DateTime whose Kind is Unspecified. The caller
        /// must know which time zone the value stands for.
        /// </summary>
        [DispId(79), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern DateTime FromPDFDate([MarshalAs(UnmanagedType.BStr)] string InDate);
        /// <summary>
        /// PageNbr is an int, so this call has a wider page range than the short-based CopyForm.
        /// </summary>
        [DispId(80), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetBoundingBox([MarshalAs(UnmanagedType.BStr)] string FileName, int PageNbr);
        /// <summary>
        /// LeaveReadOnlyFlag is a short, not a bool, like the flag of the same name on
        /// ParseDataStream.
        /// </summary>
        [DispId(81), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetFormFieldData([MarshalAs(UnmanagedType.BStr)] string FieldName, [MarshalAs(UnmanagedType.BStr)] string FieldData, short LeaveReadOnlyFlag);
        /// <summary>
        /// Both strings are copied into BSTRs for the call. The wrapper does not store them.
        /// </summary>
        [DispId(82), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetRegistrationCode([MarshalAs(UnmanagedType.BStr)] string UserString, [MarshalAs(UnmanagedType.BStr)] string LicenseKey);
        [DispId(83), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetTextRotation(short RotationAngle);
        [DispId(84), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void ResetTextColor();
        /// <summary>
        /// The four colour parts are shorts. The CMYK variants from dispatch ID 0x8a onward keep
        /// the same four-short shape for cyan, magenta, yellow and black.
        /// </summary>
        [DispId(85), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetTextColor(short AmountRed, short AmountGreen, short AmountBlue, short Greyscale);
        [DispId(86), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetHeaderRotation(short RotationAngle);
        [DispId(87), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetHeaderTextColor(short AmountRed, short AmountGreen, short AmountBlue, short Greyscale);
        [DispId(88), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void ResetHeaderTextColor();
        [DispId(89), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetHeaderTextBackground(short UseBackground);
        [DispId(90), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetOutputRotation(short Rotation);
        /// <summary>
        /// PersistRatio is an int flag, while the placement box is in short units. PrintTIFF,
        /// PrintImage and the header image setters share this exact signature.
        /// </summary>
        [DispId(91), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int PrintJPEG([MarshalAs(UnmanagedType.BStr)] string FileName, short X, short Y, short Width, short Height, int PersistRatio);
        [DispId(92), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int SetHeaderJPEG([MarshalAs(UnmanagedType.BStr)] string FileName, short X, short Y, short Width, short Height, int PersistRatio);
        [DispId(93), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetInputPasswords([MarshalAs(UnmanagedType.BStr)] string UserPassword, [MarshalAs(UnmanagedType.BStr)] string OwnerPassword);
        /// <summary>
        /// Four int permission flags follow the two passwords. SetOutputSecurity128 at 0xa3 takes
        /// the same six arguments and then four more flags, for ten in all.
        /// </summary>
        [DispId(94), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetOutputSecurity([MarshalAs(UnmanagedType.BStr)] string UserPassword, [MarshalAs(UnmanagedType.BStr)] string OwnerPassword, int CanPrint, int CanEdit, int CanCopy, int CanModify);
        /// <summary>
        /// Works file to file, with four strings followed by four ints, matched purely by position.
        /// An argument placed in the wrong slot goes unnoticed at compile time when its neighbour
        /// has the same type.
        /// </summary>
        [DispId(95), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int EncryptFile([MarshalAs(UnmanagedType.BStr)] string InputFileName, [MarshalAs(UnmanagedType.BStr)] string OutputFileName, [MarshalAs(UnmanagedType.BStr)] string UserPassword, [MarshalAs(UnmanagedType.BStr)] string OwnerPassword, int CanPrint, int CanEdit, int CanCopy, int CanModify);
        [DispId(96), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int DecryptFile([MarshalAs(UnmanagedType.BStr)] string InputFileName, [MarshalAs(UnmanagedType.BStr)] string OutputFileName, [MarshalAs(UnmanagedType.BStr)] string UserPassword, [MarshalAs(UnmanagedType.BStr)] string OwnerPassword);
        [DispId(97), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int LinearizeFile([MarshalAs(UnmanagedType.BStr)] string InputFileName, [MarshalAs(UnmanagedType.BStr)] string OutputFileName, [MarshalAs(UnmanagedType.BStr)] string UserPassword);
        /// <summary>
        /// TIFFToPDF, JPEGToPDF and ImageToPDF all share one signature, an image path and then a
        /// PDF path, each returning an int.
        /// </summary>
        [DispId(98), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int TIFFToPDF([MarshalAs(UnmanagedType.BStr)] string ImageFileName, [MarshalAs(UnmanagedType.BStr)] string PDFFileName);
        [DispId(99), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int JPEGToPDF([MarshalAs(UnmanagedType.BStr)] string ImageFileName, [MarshalAs(UnmanagedType.BStr)] string PDFFileName);
        [DispId(100), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int PrintTIFF([MarshalAs(UnmanagedType.BStr)] string FileName, short X, short Y, short Width, short Height, int PersistRatio);
        [DispId(101), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int SetHeaderTIFF([MarshalAs(UnmanagedType.BStr)] string FileName, short X, short Y, short Width, short Height, int PersistRatio);
        [DispId(102), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void DeleteFormField([MarshalAs(UnmanagedType.BStr)] string FieldName);
        [DispId(103), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void ResetFormFields();
        /// <summary>
        /// Returns an int rather than a bool, so callers test it as a number.
        /// </summary>
        [DispId(104), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int IsFileLinearized([MarshalAs(UnmanagedType.BStr)] string FileName);
        [DispId(105), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void CloseInputFile();
        [DispId(106), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AddPostscriptComment([MarshalAs(UnmanagedType.BStr)] string PostscriptComment);
        [DispId(107), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void ForceHeaderColorReset();
        [DispId(108), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void ForceColorReset();
        [DispId(109), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetUniqueFileName();
        [DispId(110), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetTextFillMode(short FillMode);
        [DispId(111), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetHeaderTextFillMode(short FillMode);
        [DispId(112), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetHeaderTextStrokeColor(short AmountRed, short AmountGreen, short AmountBlue, short Greyscale);
        [DispId(113), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetTextStrokeColor(short AmountRed, short AmountGreen, short AmountBlue, short Greyscale);
        /// <summary>
        /// The result is typed only as IDispatch. Its members are reached by late binding, for
        /// example through dynamic or reflection.
        /// </summary>
        [DispId(114), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object Text2PDFObject();
        [DispId(115), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void DeleteText2PDFObject();
        /// <summary>
        /// 0x74 is 116, which continues the decimal run that ended at 115. From here on the IDs mix
        /// hexadecimal and decimal notation.
        /// </summary>
        [DispId(0x74), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetFlattenedFont([MarshalAs(UnmanagedType.BStr)] string FontName, short FontSize);
        [DispId(0x75), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetFlattenedRotation(short Degrees);
        [DispId(0x76), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetFlattenedColorInfo(short AmountRed, short AmountGreen, short AmountBlue, short AmountGreyscale, short FillMode, short AmountStrokeRed, short AmountStrokeGreen, short AmountStrokeBlue, short AmountStrokeGreyscale);
        /// <summary>
        /// 0x77 is 119, so the decimal 120 on the next member keeps the run unbroken.
        /// </summary>
        [DispId(0x77), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int ImageToPDF([MarshalAs(UnmanagedType.BStr)] string ImageFileName, [MarshalAs(UnmanagedType.BStr)] string PDFFileName);
        [DispId(120), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int SetHeaderImage([MarshalAs(UnmanagedType.BStr)] string ImageFileName, short X, short Y, short Width, short Height, int PersistRatio);
        [DispId(0x79), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int PrintImage([MarshalAs(UnmanagedType.BStr)] string ImageFileName, short X, short Y, short Width, short Height, int PersistRatio);
        /// <summary>
        /// UnmanagedType.Struct returns a VARIANT converted to object, and its runtime type follows
        /// the VARIANT's contents. A VARIANT holding a SAFEARRAY of bytes, for instance, would
        /// arrive as byte[].
        /// </summary>
        [DispId(0x7a), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object BinaryImage();
        /// <summary>
        /// Takes five positional arguments: three strings, an int Options, then a string.
        /// AddRelatedQuery below repeats these five and adds MultiRows.
        /// </summary>
        [DispId(0x7b), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetMasterQuery([MarshalAs(UnmanagedType.BStr)] string ConnectionString, [MarshalAs(UnmanagedType.BStr)] string UserID, [MarshalAs(UnmanagedType.BStr)] string Password, int Options, [MarshalAs(UnmanagedType.BStr)] string QueryString);
        [DispId(0x7c), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AddRelatedQuery([MarshalAs(UnmanagedType.BStr)] string ConnectionString, [MarshalAs(UnmanagedType.BStr)] string UserID, [MarshalAs(UnmanagedType.BStr)] string Password, int Options, [MarshalAs(UnmanagedType.BStr)] string QueryString, int MultiRows);
        [DispId(0x7d), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void UseMapFile([MarshalAs(UnmanagedType.BStr)] string PathToMapFile);
        /// <summary>
        /// MultiPage is an int flag. What is merged comes from whatever the earlier query, map and
        /// template calls left in the COM object.
        /// </summary>
        [DispId(0x7e), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int DBToForm(int MultiPage);
        [DispId(0x7f), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void ClearQueries();
        /// <summary>
        /// 0x80 is 128, and 0x81 below is 129. The decimal 130 that follows continues the sequence.
        /// </summary>
        [DispId(0x80), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetDBInputTemplate([MarshalAs(UnmanagedType.BStr)] string InputPDFPath);
        [DispId(0x81), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetDBMultiRowSeparator([MarshalAs(UnmanagedType.BStr)] string MultiRowSeparator);
        [DispId(130), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetDefaultDBMergeFlag(short DefaultMergeFlag);
        [DispId(0x83), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int LoadDBMapFile([MarshalAs(UnmanagedType.BStr)] string PathToMapFile);
        /// <summary>
        /// PageNumber is an int, while the placement box and Rotation are shorts, and the result is
        /// a short.
        /// </summary>
        [DispId(0x84), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short StitchPDF([MarshalAs(UnmanagedType.BStr)] string FileName, int PageNumber, short X, short Y, short Width, short Height, short Rotation);
        [DispId(0x85), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int IsFingerprintValid([MarshalAs(UnmanagedType.BStr)] string FileName);
        [DispId(0x86), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void WriteFingerprint([MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// The two delimiters are whole strings rather than chars, so a delimiter longer than one
        /// character can be passed through unchanged.
        /// </summary>
        [DispId(0x87), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void ParseDataStream([MarshalAs(UnmanagedType.BStr)] string DataStream, [MarshalAs(UnmanagedType.BStr)] string ValueDelimiter, [MarshalAs(UnmanagedType.BStr)] string FieldDelimiter, short LeaveReadOnlyFlag);
        /// <summary>
        /// Looks a field up by its name, whereas GetFormFieldData looks it up by a short index.
        /// </summary>
        [DispId(0x88), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetFormFieldDataByName([MarshalAs(UnmanagedType.BStr)] string FieldName);
        [DispId(0x89), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void ClearLogosAndImages();
        [DispId(0x8a), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetHeaderTextColorCMYK(short AmountCyan, short AmountMagenta, short AmountYellow, short AmountBlack);
        [DispId(0x8b), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetHeaderTextStrokeColorCMYK(short AmountCyan, short AmountMagenta, short AmountYellow, short AmountBlack);
        /// <summary>
        /// 140 in decimal is 0x8c, so this member sits between 0x8b above and 0x8d below.
        /// </summary>
        [DispId(140), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetTextColorCMYK(short AmountCyan, short AmountMagenta, short AmountYellow, short AmountBlack);
        [DispId(0x8d), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetTextStrokeColorCMYK(short AmountCyan, short AmountMagenta, short AmountYellow, short AmountBlack);
        [DispId(0x8e), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetFlattenedColorInfoCMYK(short AmountCyan, short AmountMagenta, short AmountYellow, short AmountBlack, short FillMode, short AmountStrokeCyan, short AmountStrokeMagenta, short AmountStrokeYellow, short AmountStrokeBlack);
        [DispId(0x8f), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetOutputCropBox(double lowerLeftX, double lowerLeftY, double upperRightX, short upperRightY);
        /// <summary>
        /// The trim, art and bleed box setters each take four 64-bit doubles, so their corners are
        /// not limited to short units.
        /// </summary>
        [DispId(0x90), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetOutputTrimBox(double lowerLeftX, double lowerLeftY, double upperRightX, double upperRightY);
        [DispId(0x91), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetOutputArtBox(double lowerLeftX, double lowerLeftY, double upperRightX, double upperRightY);
        [DispId(0x92), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetOutputBleedBox(double lowerLeftX, double lowerLeftY, double upperRightX, double upperRightY);
        /// <summary>
        /// Returns a float width for the given string. GetHeaderTextWidth below is the header
        /// counterpart and has the same shape.
        /// </summary>
        [DispId(0x93), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern float GetTextWidth([MarshalAs(UnmanagedType.BStr)] string TextString);
        [DispId(0x94), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern float GetHeaderTextWidth([MarshalAs(UnmanagedType.BStr)] string TextString);
        /// <summary>
        /// 0xa9 is 169, which places this member's ID after GetInputPageRotation's 0xa7 even though
        /// it is declared here. The result is a late-bound IDispatch object.
        /// </summary>
        [DispId(0xa9), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object get_FieldInfo([MarshalAs(UnmanagedType.BStr)] string FieldName, short Instance);
        /// <summary>
        /// The link rectangle is given by four short corners: lower-left X and Y, then upper-right
        /// X and Y. PageNbr is an int.
        /// </summary>
        [DispId(0x95), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AddHyperlink(int PageNbr, short LLX, short LLY, short URX, short URY, [MarshalAs(UnmanagedType.BStr)] string URL, short Style);
        /// <summary>
        /// 150 is 0x96, which continues from 0x95 above. DestPage is an int, while the destination
        /// X and Y are shorts.
        /// </summary>
        [DispId(150), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AddExternalLink(int PageNbr, short LLX, short LLY, short URX, short URY, [MarshalAs(UnmanagedType.BStr)] string FileName, int DestPage, short X, short Y, short Style);
        [DispId(0x97), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AddInternalLink(int PageNbr, short LLX, short LLY, short URX, short URY, int DestPage, short X, short Y, short Style);
        [DispId(0x98), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AddLaunchLink(int PageNbr, short LLX, short LLY, short URX, short URY, [MarshalAs(UnmanagedType.BStr)] string Command, short Style);
        [DispId(0x99), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AddLaunchBookmark([MarshalAs(UnmanagedType.BStr)] string BookmarkText, [MarshalAs(UnmanagedType.BStr)] string Command);
        [DispId(0x9a), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AddInternalLinkBookmark([MarshalAs(UnmanagedType.BStr)] string BookmarkText, int DestPage, short X, short Y);
        [DispId(0x9b), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AddExternalLinkBookmark([MarshalAs(UnmanagedType.BStr)] string BookmarkText, [MarshalAs(UnmanagedType.BStr)] string FileName, int DestPage, short X, short Y);
        [DispId(0x9c), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AddURLBookmark([MarshalAs(UnmanagedType.BStr)] string BookmarkText, [MarshalAs(UnmanagedType.BStr)] string URL);
        /// <summary>
        /// Neither level method takes arguments or returns anything, so any effect they have can
        /// only be on state held in the COM object. Later bookmark calls run against that state.
        /// </summary>
        [DispId(0x9d), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void GotoNextBookmarkLevel();
        [DispId(0x9e), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void GotoPreviousBookmarkLevel();
        [DispId(0x9f), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AddTextBookmark([MarshalAs(UnmanagedType.BStr)] string BookmarkText);
        /// <summary>
        /// 160 is 0xa0, which continues from 0x9f above. All three strings are passed through as
        /// BSTRs.
        /// </summary>
        [DispId(160), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void OEMString([MarshalAs(UnmanagedType.BStr)] string Param1, [MarshalAs(UnmanagedType.BStr)] string Param2, [MarshalAs(UnmanagedType.BStr)] string Param3);
        /// <summary>
        /// Takes five int flags matched by position. Swapping two of them compiles without
        /// complaint.
        /// </summary>
        [DispId(0xa1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetViewerPreferences(int HideToolbar, int HideMenubar, int HideWindowUI, int FitWindow, int CenterWindow);
        [DispId(0xa2), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int SaveMemoryToDisk([MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// Ten positional arguments: two passwords and then eight int flags, the first four
        /// matching SetOutputSecurity.
        /// </summary>
        [DispId(0xa3), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetOutputSecurity128([MarshalAs(UnmanagedType.BStr)] string UserPassword, [MarshalAs(UnmanagedType.BStr)] string OwnerPassword, int CanPrint, int CanEdit, int CanCopy, int CanModify, int CanFillInFormFields, int CanMakeAccessible, int CanAssemble, int CanReproduce);
        [DispId(0xa4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int EncryptFile128([MarshalAs(UnmanagedType.BStr)] string InputFileName, [MarshalAs(UnmanagedType.BStr)] string OutputFileName, [MarshalAs(UnmanagedType.BStr)] string UserPassword, [MarshalAs(UnmanagedType.BStr)] string OwnerPassword, int CanPrint, int CanEdit, int CanCopy, int CanModify, int CanFillInFormFields, int CanMakeAccessible, int CanAssemble, int CanReproduce);
        /// <summary>
        /// Font size and geometry are floats here, unlike the short sizes of SetHeaderFont and
        /// SetFont. Alignment stays a short.
        /// </summary>
        [DispId(0xa5), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetHeaderMultilineText([MarshalAs(UnmanagedType.BStr)] string FontName, float FontSize, float X, float Y, float Width, float Height, [MarshalAs(UnmanagedType.BStr)] string Text, short Alignment);
        [DispId(0xa6), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void PrintMultilineText([MarshalAs(UnmanagedType.BStr)] string FontName, float FontSize, float X, float Y, float Width, float Height, [MarshalAs(UnmanagedType.BStr)] string Text, short Alignment);
        /// <summary>
        /// PageNumber is an int, and the rotation comes back as a short.
        /// </summary>
        [DispId(0xa7), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short GetInputPageRotation(int PageNumber);
        /// <summary>
        /// The negative ID falls in the range COM reserves for standard dispatch members, unlike
        /// the positive sequence used by the other members.
        /// </summary>
        [DispId(-552), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AboutBox();
        /// <summary>
        /// Both accessors are extern InternalCall stubs, so every read and write goes to the COM
        /// object. Unlike the methods, it has no DispId attribute and no PreserveSig flag.
        /// </summary>
        public virtual extern int FlattenRemainingFormFields { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
    }
}
