/*
 * COM contract for a search provider. Its properties give text about the provider, a category GUID
 * and a shortcut string. CreateSearch starts a search for a query and receives the callback
 * through which results are returned. CreateItemResult rebuilds a saved result from its
 * persistence string. HelpSearchProvider implements it for help topics.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Imaging.Interop;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [ComImport]
    [Guid("E85FDFC2-A874-4871-88A3-A2E904183A05")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IVsSearchProvider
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
        /// <summary>
        /// HelpSearchProvider returns its own class GUID here, which is
        /// guidHelpQuickLaunchSearchProvider.
        /// </summary>
        [DispId(1610678275)]
        Guid Category
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        /// <summary>
        /// HelpSearchProvider returns the constant "help".
        /// </summary>
        [DispId(1610678276)]
        string Shortcut
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// The cookie identifies the search. HelpSearchProvider returns no task for cookie 0, and
        /// otherwise a HelpSearchTask holding the query and the callback.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IVsSearchTask CreateSearch([In] uint dwCookie, [In] [MarshalAs(UnmanagedType.Interface)] IVsSearchQuery pSearchQuery, [In] [MarshalAs(UnmanagedType.Interface)] IVsSearchProviderCallback pSearchCallback);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void ProvideSearchSettings([In] [MarshalAs(UnmanagedType.Interface)] IVsUIDataSource pSearchOptions);
        /// <summary>
        /// The persistence string arrives as an LPWStr, in the format that
        /// IVsSearchItemResult.PersistenceData produced.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IVsSearchItemResult CreateItemResult([In] [MarshalAs(UnmanagedType.LPWStr)] string lpszPersistenceData);
    }
}
