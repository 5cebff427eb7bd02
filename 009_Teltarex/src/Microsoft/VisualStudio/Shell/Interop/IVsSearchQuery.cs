/*
 * Carries the text the user typed into a search. CreateSearch receives it, and it is read as a
 * BSTR through SearchString.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6223B428-B465-4B2B-864A-D0FFBC4741FD")]
    [TypeIdentifier]
    public interface IVsSearchQuery
    {
        [DispId(1610678272)]
        string SearchString
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
