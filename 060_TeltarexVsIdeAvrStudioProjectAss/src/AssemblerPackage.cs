/*
 * Visual Studio package that registers the assembler project factory, the property pages, an
 * options page and an automation object. Initialize first runs the base initialization and
 * registers an AssemblerFactory. It then subscribes the shared editor save-events object to DTE
 * save events and checks that the custom editor settings page can be obtained. A failure in either
 * of these last two steps is reported as a warning and does not stop the package from loading.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Assembler.Automation;
using Teltarex.VsIde.AvrStudio.Project.Assembler.SettingsPage;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using OLE = Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    /// <summary>
    /// The factory registration accepts both .asmproj and .avrasmproj files, with asmproj as the
    /// default extension. The Guid attribute matches guidAssemblerPkgString in GuidList.
    /// </summary>
    [
    PackageRegistration(UseManagedResourcesOnly = true),
    ProvideOptionPage(typeof(CustomEditorSettingsPage), "Environment", "Custom Settings", 13569, 32667, true),
    //
    // This attribute is used to register the informations needed to show the this package
    // in the Help/About dialog of Visual Studio.
    InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400),
    //
    // This attribute is needed to let the shell know that this package exposes some menus.
    ProvideMenuResource(1000, 1),
    ProvideLoadKey("Standard", "1.0", "AVR Studio Assembler Project", "Teltarex Corporation", 104),
    ProvideProjectFactory(typeof(AssemblerFactory), "Assembler",
        "Assembler Project Files (*.asmproj);*.asmproj;Legacy Assembler Project Files (*.avrasmproj);*.avrasmproj",
        "asmproj", "asmproj;avrasmproj", @"ProjectTemplates", LanguageVsTemplate = "Assembler"),
    Guid("59B1D629-9DCC-43ed-A0FD-8AB0E4D622AB"),
    ProvideObject(typeof(AvrDebugSettingsPage)),
    ProvideObject(typeof(AvrAdvancedSettingsPage)),
    ProvideObject(typeof(ComponentSettingsPage)),
    ProvideAutomationObject(AssemblerPackage.AutomationName),
    ProvideObject(typeof(AvrAssemblerToolchainSettingsPage)),
    ProvideObject(typeof(AvrAssemblerBuildSettingsPage)),
    ProvideObject(typeof(AvrAssemblerBuildEventsPage)),
    ProvideObject(typeof(AvrDeviceSettingsPage)),
    ]
    public sealed class AssemblerPackage : ProjectPackageEx
    {
        #region fieldss

        /// <summary>
        /// Stays null when the global DTE service is not available.
        /// </summary>
        private DTE _dte;
        private AvrEditorSaveEvents _avrEditorSaveEvents;
        public const string AutomationName = "AvrAssembler.AutomationConfiguration";

        #endregion

        #region ctor

        public AssemblerPackage()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }

        #endregion
        #region overriden implementation
        protected override void Initialize()
        {
            Trace.WriteLine("Entering AssemblerPackage::Initialize()");

            // Runs before the factory registration so the base package is set up first.
            base.Initialize();

            // Register project factory (makes new project/open project available)
            base.RegisterProjectFactory(new AssemblerFactory(this));

            try
            {
                // The shared save-events instance gets the DTE before it subscribes; when no DTE
                // is found, the subscription is skipped.
                _dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                if (_dte != null)
                {
                    _avrEditorSaveEvents = AvrEditorSaveEvents.Instance;
                    _avrEditorSaveEvents.Dte = _dte;
                    _avrEditorSaveEvents.SubscribeSaveEvents();
                }
            }
            catch (Exception dotEx)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(11000, StatusSeverity.Warning, "Could not subscribe to document save events.", dotEx));
            }

            try
            {
                // A null page only produces a warning, as does any exception while getting it;
                // initialization finishes either way.
                if (this.GetDialogPage<CustomEditorSettingsPage>() == null)
                {
                    ATServiceProvider.StatusService.ReportStatus(new Status(11000, StatusSeverity.Warning, "Unable to initialize the CustomEditorSettings Page Configuration"));
                }
            }
            catch (Exception exceptionOccouredForCustomEditorSettingsPage)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(11000, StatusSeverity.Warning, "Unable to initialize the CustomEditorSettings Page Configuration",
                                                                         exceptionOccouredForCustomEditorSettingsPage));
            }
        }

        internal T GetDialogPage<T>() where T : DialogPage
        {
            // Casts the base page lookup to T; the cast throws if the page has another type.
            return (T)GetDialogPage(typeof(T));
        }
        #endregion overriden implementation
        public int DebugLaunch(uint grfLaunch)
        {
            // Returns S_FALSE for every launch flag.
            return VSConstants.S_FALSE;
        }

        protected override object GetAutomationObject(string name)
        {
            // Only the name in AutomationName maps to the AutomationConfiguration singleton; every
            // other name goes to the base.
            if (name == AutomationName)
            {
                return AutomationConfiguration.Instance;
            }

            return base.GetAutomationObject(name);
        }
    }
}
