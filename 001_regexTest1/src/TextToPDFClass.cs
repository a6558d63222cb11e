/*
 * Declares a managed view of a COM class so that .NET code can create it and call Convert, which
 * runs in the COM object.
 */
namespace PETOCXLib {
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Creating this class goes through COM activation using the GUID as its class ID.
    /// ClassInterfaceType.None means members are reached only through the implemented interfaces.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("A2117BB9-27C4-11D4-AA05-00008639BD6E")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class TextToPDFClass : PETOCXLib.ITextToPDF, PETOCXLib.TextToPDF
    {
        /// <summary>
        /// There is no managed body, and the native int comes back unchanged rather than being
        /// turned into exceptions.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        public virtual extern int Convert();
    }
}
