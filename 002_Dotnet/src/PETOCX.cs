/*
 * Interop interfaces of two COM classes: through CoClass, `new PETOCX()` creates an APToolkit and
 * `new TextToPDF()` a TextToPDFClass, while the two event interfaces declare no members.
 */
namespace AlnoNo
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("BF18F2A5-8B30-11D3-A95C-00008639BD6E"), CoClass(typeof(APToolkit))]
    public interface PETOCX : _DPETOCX
    {
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DPETOCXEvents
    {
    }

    [ComVisible(false)]
    public interface _DPETOCXEvents_Event
    {
    }

    [ComImport, Guid("A2117BB7-27C4-11D4-AA05-00008639BD6E"), CoClass(typeof(TextToPDFClass))]
    public interface TextToPDF : ITextToPDF
    {
    }
}
