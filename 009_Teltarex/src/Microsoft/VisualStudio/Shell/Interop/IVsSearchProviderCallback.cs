/*
 * Callback that CreateSearch passes in, through which a search task hands back each
 * IVsSearchItemResult and reports completion with a result count. Both calls name the reporting
 * task.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [ComImport]
    [Guid("8DC9CF50-CE22-40D4-A7E2-C5073B506A03")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IVsSearchProviderCallback : IVsSearchCallback
    {
        /// <summary>
        /// dwResultsFound is unsigned; a search with no hits reports 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ReportComplete([In] [MarshalAs(UnmanagedType.Interface)] IVsSearchTask pTask, [In] uint dwResultsFound);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ReportResult([In] [MarshalAs(UnmanagedType.Interface)] IVsSearchTask pTask, [In] [MarshalAs(UnmanagedType.Interface)] IVsSearchItemResult pSearchItemResult);
    }
}
