// The shell as the core services package meets it: the services that the package promotes, the
// shell's output window, its component model with the toolchain exports and its extension manager.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.ExtensionManager.Implementation;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Services;
using Teltarex.AvrStudioInfoService;
using Teltarex.Common.StatusService;
using Tests.Tool;

namespace Tests.CoreServices063
{
    /// <summary>
    /// Each instance replaces process-wide state (the status provider and the shell's global
    /// provider) and puts it back in Dispose, so hosts must not overlap.
    /// </summary>
    internal sealed class StudioHost : IDisposable
    {
        // The status log folder, set on the status options page before the status service starts; a
        // log of an earlier run is there.
        public static readonly string LogFolder = Path.Combine(Path.GetTempPath(), "CoreServices063-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs once per process, before the first host, so the log folder and page settings
        /// already hold when any package starts.
        /// </summary>
        static StudioHost()
        {
            PresentationFrameworkResolver.Install();
            Directory.CreateDirectory(LogFolder);
            File.WriteAllText(Path.Combine(LogFolder, "ApplicationStatus.log"), "earlier run" + Environment.NewLine);
            // The page as the package's Initialize leaves it (a shell dialog page: outside the shell
            // only its stored settings are set).
            var page = (StatusServiceOptionPage)FormatterServices.GetUninitializedObject(typeof(StatusServiceOptionPage));
            page.LogLocation = LogFolder;
            page.ViewSeverity = StatusSeverity.Warning;
            // Puts the page into the class's private static field named "instance" by reflection;
            // if the field is renamed, GetField returns null and this throws.
            typeof(StatusServiceOptionPage).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, page);
        }

        public readonly OutputWindow Output = new OutputWindow();

        /// <summary>
        /// Services not added to this container are looked up in the StudioServiceProvider given as
        /// its parent.
        /// </summary>
        private readonly ServiceContainer shell = new ServiceContainer(new StudioServiceProvider());

        // The extension manager, which the packages ask the shell's global provider for by the shell's id of it.
        public readonly ExtensionManagerService Extensions = new ExtensionManagerService();

        /// <summary>
        /// Read when the host is built, so Dispose can restore the global provider that was there
        /// before.
        /// </summary>
        private readonly object globalProvider = ShellGlobalProvider.Field.GetValue(null);

        public StudioHost(params Type[] exports)
        {
            // The component model sees only the types passed to this constructor.
            var componentModel = new ComponentModel(new CompositionContainer(new TypeCatalog(exports)));
            // The callbacks hand out the same output window and component model on every request.
            shell.AddService(typeof(SVsOutputWindow), (container, type) => Output);
            shell.AddService(typeof(SComponentModel), (container, type) => componentModel);
            ATServiceProvider.SetServiceProvider(shell);
            // From here the shell's global provider answers only the extension manager.
            ShellGlobalProvider.Field.SetValue(null, new Microsoft.VisualStudio.Shell.ServiceProvider(new ShellGlobalProvider.OneService(typeof(SExtensionManager), Extensions)));
        }

        // A service of another package, promoted to the shell.
        public void AddService(Type serviceType, object service)
        {
            // Added as a finished instance instead of a callback.
            shell.AddService(serviceType, service);
        }

        public void Dispose()
        {
            // Clears the provider set in the constructor.
            ATServiceProvider.SetServiceProvider(null);
            ShellGlobalProvider.Field.SetValue(null, globalProvider);
        }

        public sealed class OutputWindow : IVsOutputWindow, SVsOutputWindow
        {
            public readonly Dictionary<string, Pane> Panes = new Dictionary<string, Pane>();

            /// <summary>
            /// Panes are keyed by name: creating a pane with a name already used replaces the
            /// earlier pane and its text. The visibility and clearing flags are ignored.
            /// </summary>
            public int CreatePane(ref Guid rguidPane, string pszPaneName, int fInitVisible, int fClearWithSolution)
            {
                Panes[pszPaneName] = new Pane { Id = rguidPane, Name = pszPaneName };
                return VSConstants.S_OK;
            }

            /// <summary>
            /// Looked up by id, not by name. The ref parameter is copied to a local because C#
            /// forbids using a ref parameter inside a lambda; a missing pane gives E_FAIL and a
            /// null pane.
            /// </summary>
            public int GetPane(ref Guid rguidPane, out IVsOutputWindowPane ppPane)
            {
                Guid id = rguidPane;
                ppPane = Panes.Values.FirstOrDefault(p => p.Id == id);
                return ppPane == null ? VSConstants.E_FAIL : VSConstants.S_OK;
            }

            /// <summary>
            /// Panes are never removed.
            /// </summary>
            public int DeletePane(ref Guid rguidPane)
            {
                return VSConstants.S_OK;
            }
        }

        public sealed class Pane : IVsOutputWindowPane
        {
            public Guid Id;
            public string Name;
            /// <summary>
            /// Collects all text written to the pane, until Clear.
            /// </summary>
            public readonly StringBuilder Text = new StringBuilder();

            public int OutputString(string pszOutputString) { Text.Append(pszOutputString); return VSConstants.S_OK; }
            public int OutputStringThreadSafe(string pszOutputString) { return OutputString(pszOutputString); }
            public int Activate() { return VSConstants.S_OK; }
            public int Hide() { return VSConstants.S_OK; }
            public int Clear() { Text.Clear(); return VSConstants.S_OK; }
            public int FlushToTaskList() { return VSConstants.S_OK; }
            /// <summary>
            /// Only the output string is kept; the task item's priority, file and line are dropped.
            /// </summary>
            public int OutputTaskItemString(string pszOutputString, VSTASKPRIORITY nPriority, VSTASKCATEGORY nCategory, string pszSubcategory, int nBitmap, string pszFilename, uint nLineNum, string pszTaskItemText) { return OutputString(pszOutputString); }
            public int OutputTaskItemStringEx(string pszOutputString, VSTASKPRIORITY nPriority, VSTASKCATEGORY nCategory, string pszSubcategory, int nBitmap, string pszFilename, uint nLineNum, string pszTaskItemText, string pszLookupKwd) { return OutputString(pszOutputString); }
            public int GetName(ref string pbstrPaneName) { pbstrPaneName = Name; return VSConstants.S_OK; }
            public int SetName(string pszPaneName) { Name = pszPaneName; return VSConstants.S_OK; }
        }
    }
}
