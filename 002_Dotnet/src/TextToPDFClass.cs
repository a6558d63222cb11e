/*
 * Declares a late-bound COM interface and a creatable COM class, so managed code can create the
 * native object and call its Convert method through COM interop.
 */
namespace AlnoNo
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [
        ComImport,
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
        Guid("A2117BB7-27C4-11D4-AA05-00008639BD6E"),
        TypeLibType(TypeLibTypeFlags.FDispatchable)
    ]
    public interface ITextToPDF
    {
        /// <summary>
        /// PreserveSig hands back the raw int result rather than throwing on a failure code, so
        /// callers must check it.
        /// </summary>
        [DispId(21), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int Convert();
    }

    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("A2117BB9-27C4-11D4-AA05-00008639BD6E"), ClassInterface(ClassInterfaceType.None)]
    public class TextToPDFClass : ITextToPDF, TextToPDF
    {
        /// <summary>
        /// Has no managed body; the runtime forwards the call to the COM object.
        /// </summary>
        [DispId(21), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int Convert();
    }
}
