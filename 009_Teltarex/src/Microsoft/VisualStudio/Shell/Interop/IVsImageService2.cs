/*
 * COM interface, derived from IVsImageService, that turns an image moniker plus the requested
 * attributes into an IVsUIObject image; both structs are passed by value.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Imaging.Interop;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [ComImport]
    [Guid("676CE47B-7375-4D53-B0BC-EF9322A2AE62")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IVsImageService2 : IVsImageService
    {
        /// <summary>
        /// In an IUnknown-based COM interface, declaration order fixes each method's vtable slot,
        /// so this method must not be moved.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IVsUIObject GetImage(
            [In] ImageMoniker moniker,
            [In] ImageAttributes attributes);
    }
}
