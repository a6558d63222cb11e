/*
 * Declares the COM interop view of a dispatch interface with one member, Convert (dispatch ID 21).
 * Because of PreserveSig, Convert hands back its int result as is. TextToPDF carries the same
 * GUID, and its CoClass attribute lets code write new TextToPDF() to create a TextToPDFClass
 * instance.
 */
namespace PETOCXLib {
    using System.Runtime.InteropServices;


    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("A2117BB7-27C4-11D4-AA05-00008639BD6E")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface ITextToPDF
    {
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        int Convert();
    }

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("A2117BB7-27C4-11D4-AA05-00008639BD6E")]
    [System.Runtime.InteropServices.CoClassAttribute(typeof(PETOCXLib.TextToPDFClass))]
    public interface TextToPDF : PETOCXLib.ITextToPDF
    {
    }
}
