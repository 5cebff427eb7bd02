/*
 * Holds the GUID strings that tie the package, its command set, the tool window and the options
 * page to their registrations. The command-set string is also parsed once into a Guid, so code
 * that builds CommandIDs can use it directly.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE.Interop;

using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using ObvaFen.Services;

using Teltarex.VsIde.Twine.Interop.LiveWatch;
using Microsoft.VisualStudio.Shell.Interop;
using Teltarex.VsIde.AvrStudio.Discovery.Debugger;
using static DalmeRio.LiveWatch.Data;
using System.Windows.Controls;
using System.Windows;

namespace DalmeRio.LiveWatch {
    internal static class GuidList {
        public const string guidLiveWatchPkgString = "07290e21-75bd-4363-8d07-a5fa8e32876e";
        public const string guidLiveWatchCmdSetString = "a5ad3c9a-fb9f-43fc-b788-b086ff340f28";
        /// <summary>
        /// The same literal appears in the Guid attribute of LiveWatchToolWindow, so the two must
        /// be kept equal.
        /// </summary>
        public const string guidToolWindowPersistanceString = "dc914d4c-861a-4549-9508-691a63de2356";
        public const string guidDialogOptionsString = "57606609-B318-46E4-87F9-D6D6D47C2063";

        /// <summary>
        /// Parsed once when the class is first used; LiveWatchToolWindow uses it with id 4096 to
        /// name its toolbar.
        /// </summary>
        public static readonly Guid guidLiveWatchCmdSet = new Guid(guidLiveWatchCmdSetString);
    };
}
