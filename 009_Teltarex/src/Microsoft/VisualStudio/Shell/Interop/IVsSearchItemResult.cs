/*
 * COM contract for one search result. It exposes read-only display text, description and tooltip,
 * an icon, and the provider that produced the result. InvokeAction runs the result.
 * PersistenceData returns a string from which IVsSearchProvider.CreateItemResult can rebuild the
 * result later. HelpSearchResult packs its four text fields into this string with a separator and
 * escaping.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [ComImport]
    [Guid("B03B8A31-6BF6-46B1-AC58-0C973F05FFC8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IVsSearchItemResult
    {
        [DispId(1610678272)]
        string DisplayText
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [DispId(1610678273)]
        string Description
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [DispId(1610678274)]
        string Tooltip
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [DispId(1610678275)]
        IVsUIObject Icon
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// Runs the action for the chosen result; HelpSearchResult opens a help topic by its stored
        /// ID here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void InvokeAction();
        [DispId(1610678277)]
        IVsSearchProvider SearchProvider
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// Must round-trip through the provider's CreateItemResult; HelpSearchResult rebuilds a
        /// result only when the string splits into exactly four fields and the display text and id
        /// are nonempty.
        /// </summary>
        [DispId(1610678278)]
        string PersistenceData
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
