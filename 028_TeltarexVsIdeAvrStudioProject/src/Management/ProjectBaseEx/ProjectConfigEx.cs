/*
 * Per-configuration project object for AVR projects. Configuration-scoped property reads and
 * removals temporarily switch the build project to this configuration and then restore the current
 * one. Static helpers open the project designer on a chosen property page, falling back to the
 * startup project. DebugLaunch runs the launch pipeline: custom-tool shortcut, launch preparation,
 * tool connection, an optional PIC-to-AVR mode switch prompt, firmware check, a second preparation
 * and the Visual Studio debugger launch. The tool is disconnected once connection has succeeded.
 */
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Instantiation;
using ObvaFen.Services.Tool;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Debugging.Firmwareupgrade;
using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using EnvDTE;
using Microsoft.Build.Construction;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VSHelp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    [CLSCompliant(false), ComVisible(true)]
    public class ProjectConfigEx : ProjectConfig
    {
        /// <summary>
        /// Created lazily on first access and then reused.
        /// </summary>
        private IProjectConfigProperties _configurationProperties;
        /// <summary>
        /// Tool picked by the latest DebugLaunch; onCommModeToAvr compares its serial number
        /// against tools that changed mode.
        /// </summary>
        private KnownTool selectedTarget;
        /// <summary>
        /// Kept so the same delegate can be unregistered once the mode switch is seen.
        /// </summary>
        private TargetsChangedEventHandler commSwitchModehandler;
        /// <summary>
        /// Auto-reset event set when the selected tool reappears in AVR mode.
        /// </summary>
        private readonly EventWaitHandle waitHandle = new AutoResetEvent(false);   

        public ProjectConfigEx(ProjectNode project, string configuration) : base(project, configuration)
        {
        }

        public override object ConfigurationProperties
        {
            get
            {
                if (_configurationProperties == null)
                {
                    _configurationProperties = new ProjectConfigPropertiesEx(this);
                }

                return _configurationProperties;
            }
        }

        // Prevents pipe from being included in project output group names. 
        public override int get_CanonicalName(out string name)
        {
            // Example: a base name "Debug|AVR" becomes "Debug"; a name without a pipe is returned
            // unchanged.
            int result = base.get_CanonicalName(out name);
            if (!String.IsNullOrEmpty(name) && name.Contains("|"))
            {
                name = name.Substring(0, name.IndexOf("|"));
            }
            return result;
        }

        public virtual void RemoveConfigurationProperty(string propertyName, bool removeEvenIfProjectIsOpened = false)
        {
            // The build project must be evaluated for this configuration before GetProperty can
            // see configuration-specific values.
            ProjectMgr.SetConfiguration(ConfigName, removeEvenIfProjectIsOpened);
            ProjectMgr.BuildProject.ReevaluateIfNecessary();
            var property = ProjectMgr.BuildProject.GetProperty(propertyName);
            // Only properties whose parent group carries a Condition are removed, so an
            // unconditioned common-group property survives.
            if (property != null && !String.IsNullOrEmpty(property.Xml.Parent.Condition))
            {
                ProjectMgr.BuildProject.RemoveProperty(property);
            }
            // Returns the build project to the active configuration.
            ProjectMgr.SetCurrentConfiguration();
        }

        /// <summary>
        /// Returns the single startup project name. It returns an empty string when there is no
        /// solution build, no startup list or more than one startup project.
        /// </summary>
        public static string GetStartupProjectName()
        {
            var dte = ShellServices.DTE();
            var result = string.Empty;
            SolutionBuild solutionBuild = dte.Solution.SolutionBuild;
            if (solutionBuild == null)
            {
                return result;
            }

            if (solutionBuild.StartupProjects == null)
            {
                return result;
            }

            // No built-in support for multi-startup projects  
            if (((Array)solutionBuild.StartupProjects).GetLength(0) > 1)
            {
                return result;
            }

            foreach (string startUpProject in (Array)solutionBuild.StartupProjects)
            {
                // At most one entry reaches this loop, so concatenation yields just that name.
                result += startUpProject;
            }

            return result;
        }

        public static void ActivateToolProperties(ProjectNode projectNode)
        {
            ActivatePropertyPage(projectNode, typeof(AvrDebugSettingsPage).GUID);
        }

        public static void ActivateAdvancedPage(ProjectNode projectNode)
        {
            ActivatePropertyPage(projectNode, typeof(AvrAdvancedSettingsPage).GUID);
        }

        public static void ActivateComponentPage(ProjectNode projectNode)
        {
            ActivatePropertyPage(projectNode, typeof(ComponentSettingsPage).GUID);
        }

        /// <summary>
        /// Opens the project designer for a project and switches it to the page with the given
        /// GUID. It silently does nothing without a DTE or resolvable project.
        /// </summary>
        public static void ActivatePropertyPage(ProjectNode projectNode, Guid guidPropertyPage)
        {
            var dte = ShellServices.DTE();
            if (dte == null)
            {
                return;
            }

            if (projectNode == null)
            {
                // A null node means "use the startup project"; an empty name (none or several)
                // aborts.
                string startupProjectName = GetStartupProjectName();
                if (startupProjectName == "")
                {
                    return;
                }

                projectNode = (ProjectNode)dte.Solution.Projects.Item(startupProjectName).Object;
            }


            IVsHierarchy vsh;

            vsh = projectNode;

            string configPropertyPages = String.Empty;
            string propertyPages = String.Empty;
            object result;
            // DISP_E_MEMBERNOTFOUND and E_NOTIMPL are tolerated; any other failure code throws.
            ErrorHandler.ThrowOnFailure(vsh.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID2.VSHPROPID_CfgPropertyPagesCLSIDList, out result), new int[] { VSConstants.DISP_E_MEMBERNOTFOUND, VSConstants.E_NOTIMPL });
            configPropertyPages = (string)result;
            ErrorHandler.ThrowOnFailure(vsh.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID2.VSHPROPID_PropertyPagesCLSIDList, out result), new int[] { VSConstants.DISP_E_MEMBERNOTFOUND, VSConstants.E_NOTIMPL });
            propertyPages = (string)result;

            IVsProject2 vsProject = (IVsProject2)vsh;
            Guid logicalView = new Guid(LogicalViewID.Primary /* Primary logical view code window = "{00000000-0000-0000-0000-000000000000}" */);
            IntPtr ptr;
            IVsWindowFrame windowFrame;
            // The value -1 is passed as the existing-document-data pointer.
            ptr = new IntPtr(-1);
            Guid projectDesignerEditor = VSConstants.GUID_ProjectDesignerEditor;
            int hrProjectOverviewWindowFrame = vsProject.ReopenItem(VSConstants.VSITEMID_ROOT, ref projectDesignerEditor, null, ref logicalView, ptr, out windowFrame);
            // With no frame from ReopenItem, the page switch is skipped without error.
            if (windowFrame != null)
            {
                object pvar;
                windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out pvar);
                IVsMultiViewDocumentView pDocView = (IVsMultiViewDocumentView)pvar;
                if (pDocView != null)
                {
                    pDocView.ActivateLogicalView(ref guidPropertyPage);
                }
            }
        }

        public override int DebugLaunch(uint grfLaunch)
        {
            var toolInfoSvc = ATServiceProvider.GetService<STargetService, ITargetService>();
            var devInfoSvc = ATServiceProvider.DeviceService;
            var toolSvc = ATServiceProvider.ToolService;
            var dte = ShellServices.DTE();
            // True only when called from an automation function and the DTE suppresses UI.
            var isInAutomation = Microsoft.VisualStudio.Project.Utilities.IsInAutomationFunction(this.ProjectMgr.Package) && dte.SuppressUI;

            var shellService = ShellServices.DTE();
            if (shellService == null)
            {
                // Without a DTE nothing can be launched or reported, so S_FALSE is returned
                // immediately.
                return VSConstants.S_FALSE;
            }

            shellService.StatusBar.Text = "Preparing to launch...";
            // A custom programming tool short-circuits the launch: programming runs on a thread
            // pool, so S_OK returns before it finishes. A debug launch request only adds an
            // information dialog.
            if (HandleCustomProgrammingTool())
            {
                if (grfLaunch != (uint)__VSDBGLAUNCHFLAGS.DBGLAUNCH_NoDebug)
                {
                    ATServiceProvider.DialogService.ShowDialog(null,
                        "Custom programming tool does not support Launch with debugging. The custom programming tool was run, but no debugging session was launched." +
                        "\nUse Start Without Debugging to avoid this message.",
                        "Start debugging",
                        DialogButtonSet.Ok,
                        DialogIcon.Information);
                }

                return VSConstants.S_OK;
            }

            var debugLaunchPreparer = new DebugLaunchPreparer((AvrProjectNode)ProjectMgr, devInfoSvc, toolInfoSvc, toolSvc, isInAutomation);
            // This first preparation runs before connecting. A failure is reported when ErrorText
            // is set and aborts the launch.
            var prepareSuccessful = debugLaunchPreparer.PrepareForLaunch();
            if (!prepareSuccessful)
            {
                if (debugLaunchPreparer.ErrorText != null)
                {
                    ATServiceProvider.StatusService.ReportStatus(new Status((int)StatusGroup.TargetEnvironment, StatusSeverity.Error, debugLaunchPreparer.ErrorText));
                }

                return VSConstants.S_FALSE;
            }

            selectedTarget = debugLaunchPreparer.Tool;
            if (selectedTarget == null)
            {
                return VSConstants.S_FALSE;
            }

            IStatus status;
            // A failed connection is reported both as status and as a dialog, and the status bar
            // is reset because no launch follows.
            if (!selectedTarget.ToolSdk.ConnectWithStatus(out status))
            {
                ATServiceProvider.StatusService.ReportStatus(new Status((int)StatusGroup.TargetEnvironment, StatusSeverity.Error, status.Message));
                ATServiceProvider.DialogService.ShowDialog(null, status.Message, "Unable to connect", DialogButtonSet.Ok, DialogIcon.Error);
                shellService.StatusBar.Text = "Ready";
                return VSConstants.S_FALSE;
            }

            // Once connected, every exit below, including the early returns, disconnects the tool
            // in the finally block.
            try
            {
                if (selectedTarget.ToolConnectionType() == "com.teltarex.avrdbg.connection.zalsarel" && selectedTarget.ToolName.Contains("MPLAB"))
                {
                    if(selectedTarget.ToolName.Contains("PICkit 4") || selectedTarget.ToolName.Contains("Snap"))
                    {
                        // The handler is registered before the prompt so the target-change event
                        // that follows the mode switch is caught.
                        commSwitchModehandler = new TargetsChangedEventHandler(this.onCommModeToAvr);
                        toolInfoSvc.AddTargetsChangedEventHandler(commSwitchModehandler);
                        System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(
                            "Tool is in PIC mode now, it should be switched to AVR mode before connecting to AVR devices. Do you wish to switch to AVR mode?",
                            "Switch communication mode",
                            System.Windows.Forms.MessageBoxButtons.YesNo,
                            System.Windows.Forms.MessageBoxIcon.Exclamation);
                        // Every answer ends this launch with S_FALSE; after Yes the user
                        // relaunches once onCommModeToAvr reports the switch.
                        switch (result)
                        {
                            case System.Windows.Forms.DialogResult.Yes:
                                selectedTarget.ToolContext.GenericStringCommand("set_comm_state mode=1", out status);
                                return VSConstants.S_FALSE;
                            case System.Windows.Forms.DialogResult.No:
                                return VSConstants.S_FALSE;
                            default:
                                return VSConstants.S_FALSE;
                        }
                    }
                }

                var targetManagerOptions = TargetService.GetTargetManagerOptions();
                // The firmware check runs when options are unavailable or when CheckFirmware is
                // enabled.
                if ((targetManagerOptions == null || targetManagerOptions.CheckFirmware) && !RunFirmwareCheck(selectedTarget))
                {
                    return VSConstants.S_FALSE;
                }

                // Preparation is repeated now that the tool is connected.
                if (!debugLaunchPreparer.PrepareForLaunch())
                {
                    if (debugLaunchPreparer.ErrorText != null)
                    {
                        ATServiceProvider.StatusService.ReportStatus(new Status((int)StatusGroup.TargetEnvironment, StatusSeverity.Error, debugLaunchPreparer.ErrorText));
                    }
                    return VSConstants.S_FALSE;
                }
                return InternalDebugLaunch(debugLaunchPreparer, grfLaunch);
            }
            finally
            {
                selectedTarget.ToolSdk.Disconnect();
            }
        }

        /// <summary>
        /// Target-change handler. It looks for an MPLAB PICkit 4 or Snap tool on the cmsis-dap
        /// connection type whose serial number matches the selected tool. On a match it signals the
        /// wait handle, clears the status line, asks the user to relaunch and unregisters itself.
        /// </summary>
        public void onCommModeToAvr(object sender, EventArgs e)
        {
            var toolInfoSvc = ATServiceProvider.GetService<STargetService, ITargetService>();
            if (toolInfoSvc != null)
            {
                foreach (KnownTool tool in toolInfoSvc.GetTools())
                {
                    if (tool.ToolConnectionType() == "com.teltarex.avrdbg.connection.cmsis-dap" && tool.ToolName.Contains("MPLAB"))
                    {
                        if (tool.ToolName.Contains("PICkit 4") || tool.ToolName.Contains("Snap"))
                        {
                            if(selectedTarget != null && selectedTarget.ToolSerialNumber == tool.ToolSerialNumber)
                            {
                                waitHandle.Set();
                                ATServiceProvider.StatusService.ReportStatus(new Status((int)StatusGroup.TargetEnvironment, StatusSeverity.Info, ""));
                                ATServiceProvider.DialogService.ShowDialog(null, "Tool has been switched to AVR mode, launch the session again.", ATServiceProvider.StudioInfoService.DisplayName, DialogButtonSet.Ok, DialogIcon.Information);
                                toolInfoSvc.RemoveTargetsChangedEventHandler(commSwitchModehandler);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finishes the launch once the tool is connected and ready. It settles the launch flags
        /// against the tool's capabilities, builds a single debug target description and hands it
        /// to the shell debugger.
        /// </summary>
        private int InternalDebugLaunch(DebugLaunchPreparer debugLaunchPreparer, uint grfLaunch)
        {
            var dialogSvc = ATServiceProvider.DialogService;
            // This local shadows the field of the same name.
            var selectedTarget = debugLaunchPreparer.Tool;
            if (!selectedTarget.ToolInfo.DebuggingSupport)
            {
                // A tool without debugging support forces a no-debug launch whatever was
                // requested.
                grfLaunch = (uint)__VSDBGLAUNCHFLAGS.DBGLAUNCH_NoDebug;
            }

            // Zero flags mean a normal debug launch, the only case that needs interface
            // validation.
            if (grfLaunch == 0)
            {
                var currentInterfaceName = debugLaunchPreparer.ToolInstanceInfo.GetInterface().ToString();
                var debugInterface = selectedTarget.ToolInfo.DebuggingInterfaces.FirstOrDefault(x => x.Name == currentInterfaceName);
                var progInterface = selectedTarget.ToolInfo.ProgrammingInterfaces.FirstOrDefault(x => x.Name == currentInterfaceName);
                if (!selectedTarget.Name.Contains("Simulator"))
                {
                    // Example: if the current interface appears only in ProgrammingInterfaces, the
                    // user is told and the launch continues as programming only.
                    if (debugInterface == null && progInterface != null)
                    {
                        var message = string.Format("{0} on {1} does not support debugging. Device is only programmed.\nUse Start Without Debugging to avoid this message.",
                            currentInterfaceName, selectedTarget.Name);
                        dialogSvc.ShowDialog(null, message, "Start debugging");
                        grfLaunch = (uint)__VSDBGLAUNCHFLAGS.DBGLAUNCH_NoDebug;
                    }
                    else if (debugInterface == null)
                    {
                        // An interface found in neither list aborts the launch and opens the debug
                        // settings page so one can be chosen.
                        dialogSvc.ShowDialog(null, "No programming or debugging interface is selected");
                        ActivateToolProperties(this.ProjectMgr);
                        return VSConstants.S_FALSE;
                    }
                }
            }

            var statusSvc = ATServiceProvider.GetService<SVsStatusbar, IVsStatusbar>();
            if (statusSvc != null)
            {
                switch (grfLaunch)
                {
                    case 0: statusSvc.SetText("Programming target device and starting debug session..."); break;
                    case (uint)__VSDBGLAUNCHFLAGS.DBGLAUNCH_NoDebug: statusSvc.SetText("Programming target device and starting without debug session..."); break;
                    default: break;
                }
            }

            // Simulator ports cannot run without a debug session, so that combination is refused.
            if ((grfLaunch == (uint)__VSDBGLAUNCHFLAGS.DBGLAUNCH_NoDebug) && debugLaunchPreparer.LaunchPortName.StartsWith("Simulator"))
            {
                System.Windows.Forms.MessageBox.Show("Start Without Debugging is not supported for Simulator", "Debugger");
                return VSConstants.S_FALSE;
            }

            debugLaunchPreparer.Tool.EntryPointName = ((AvrProjectNode)ProjectMgr).EntryPointName;
            IVsDebugger dbg = (IVsDebugger)this.ProjectMgr.Site.GetService(typeof(SVsShellDebugger));

            // The target description is marshalled into unmanaged memory because
            // LaunchDebugTargets takes a raw pointer.
            VsDebugTargetInfo info = new VsDebugTargetInfo();
            info.cbSize = (uint)Marshal.SizeOf(info);
            info.dlo = DEBUG_LAUNCH_OPERATION.DLO_CreateProcess;
            info.bstrArg = string.Empty;
            info.bstrCurDir = Path.GetDirectoryName(info.bstrExe);
            info.bstrEnv = string.Empty;
            info.bstrExe = debugLaunchPreparer.OutputFilePath;
            info.bstrMdmRegisteredName = null;
            info.bstrOptions = null;
            info.bstrPortName = debugLaunchPreparer.LaunchPortName;
            info.bstrRemoteMachine = null;
            info.clsidCustom = new Guid();
            info.clsidPortSupplier = new Guid("A159353A-3D5B-4b09-9076-DAAEA3301BB3");
            info.dlo = DEBUG_LAUNCH_OPERATION.DLO_CreateProcess;
            info.fSendStdoutToOutputWindow = 1;
            info.grfLaunch = grfLaunch;
            Guid debugEngineGuid = new Guid("B5F6AD76-C394-40cf-A5A3-9815CEAA7C59");
            // The one debug engine CLSID is copied into CoTaskMem, and dwClsidCount records that
            // single entry.
            IntPtr guidsPointer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Guid)));
            System.Runtime.InteropServices.Marshal.StructureToPtr(debugEngineGuid, guidsPointer, false);
            info.pClsidList = guidsPointer;
            info.dwClsidCount = 1;

            IntPtr pInfo = Marshal.AllocCoTaskMem((int)info.cbSize);
            Marshal.StructureToPtr(info, pInfo, false);

            try
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(
                    (int)StatusGroup.Debugging,
                    StatusSeverity.Info,
                    "Launching debug session on '" + debugLaunchPreparer.LaunchPortName + "' with device '" + debugLaunchPreparer.DeviceName + "'"));
                // Non-S_OK results are reported in hex. For example, unchecked((int)0x80004005) is
                // shown as "80004005".
                int hr = dbg.LaunchDebugTargets(1, pInfo);
                if (hr != VSConstants.S_OK)
                {
                    ATServiceProvider.StatusService.ReportStatus(new Status(
                        (int)StatusGroup.Debugging,
                        StatusSeverity.Error,
                        "Failed to launch. Error code " + hr.ToString("X4")));
                }
            }
            catch (Exception e)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(
                    (int)StatusGroup.Debugging,
                    StatusSeverity.Error,
                    "Exception thrown while debugging.",
                    e));
            }
            finally
            {
                // The target block is freed whether launching succeeded or threw.
                if (pInfo != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(pInfo);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Returns true when the firmware is acceptable or the tool is a simulator. On any failure
        /// it disconnects the tool first, then shows the upgrade dialog, asks about upgrade mode,
        /// or reports the status interactively, and returns false.
        /// </summary>
        private static bool RunFirmwareCheck(KnownTool tool)
        {
            if (tool.Name.Contains("Simulator"))
            {
                return true;
            }

            IStatus status;
            tool.CheckFirmware(out status);
            if (!status.IsOk())
            {
                tool.ToolSdk.Disconnect();
                if (status.StatusCode == (int)ToolStatusCode.ResultFirmwareNotOk)
                { // Show firmware update dialog
                    FirmwareUpgradePackage.ShowUpgradeDialog(tool, false, false);
                }
                else if (status.StatusCode == (int)ToolStatusCode.ResultFirmwareNotOk_UpgradeModeActive)
                {
                    var dialogResult = ATServiceProvider.DialogService.ShowDialog(null, tool.Name + " is in upgrade mode\nToggle power on tool and retry connect, or do an firmware upgrade" +
                             "\nDo you want to upgrade firmware?",
                             "Upgrade Mode",
                             DialogButtonSet.YesNo, DialogIcon.Question);
                    if (dialogResult == DialogButton.Yes)
                    {
                        FirmwareUpgradePackage.ShowUpgradeDialog(tool, true, false);
                    }
                }
                else
                {
                    ATServiceProvider.StatusService.ReportStatusInteractive(status);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Snapshots every evaluated property for this configuration as name and evaluated-value
        /// pairs.
        /// </summary>
        public virtual IEnumerable<KeyValuePair<string, string>> GetAllProjectProperties()
        {
            try
            {
                ProjectMgr.SetConfiguration(ConfigName, false);
                ProjectMgr.BuildProject.ReevaluateIfNecessary();
                // ToArray forces enumeration before the finally block restores the configuration;
                // a deferred Select would read values from the wrong configuration.
                return ProjectMgr.BuildProject.AllEvaluatedProperties.Select(prop => new KeyValuePair<string, string>(prop.Name, prop.EvaluatedValue)).ToArray();
            }
            finally
            {
                ProjectMgr.SetCurrentConfiguration();
            }
        }

        /// <summary>
        /// Returns the raw text of the property, such as "$(X)" unexpanded, or an empty string when
        /// it is absent; the configuration is restored even on exceptions.
        /// </summary>
        public string GetUnevaluatedConfigurationProperty(string propertyName)
        {
            try
            {
                ProjectMgr.SetConfiguration(ConfigName, false);
                ProjectMgr.BuildProject.ReevaluateIfNecessary();
                ProjectProperty property = ProjectMgr.BuildProject.GetProperty(propertyName);
                return property == null ? String.Empty : property.UnevaluatedValue;
            }
            finally
            {
                ProjectMgr.SetCurrentConfiguration();
            }
        }

        /// <summary>
        /// Reads the property straight from the first PropertyGroup of the project XML without
        /// evaluation. It returns null when there is no build project or the property is not in
        /// that group.
        /// </summary>
        public string GetPropertyInCommonGroup(string propertyName)
        {
            if (ProjectMgr.BuildProject != null)
            {
                var commonPropertyGroup = ProjectMgr.BuildProject.Xml.PropertyGroups.First();
                if (commonPropertyGroup != null)
                {
                    var avrDeviceProperty = commonPropertyGroup.Properties.FirstOrDefault(p => p.Name == propertyName);
                    if (avrDeviceProperty != null)
                    {
                        return avrDeviceProperty.Value;
                    }
                }
            }

            return null;
        }

        private bool HandleCustomProgrammingTool()
        {
            // The comparison is case-sensitive, so only the exact value "custom" selects the
            // custom tool.
            if (ProjectMgr.GetProjectProperty("avrtool") != "custom")
            {
                return false;
            }

            // Programming is queued and not awaited; returning true tells DebugLaunch the launch
            // was handled.
            ThreadPool.QueueUserWorkItem((_) =>
            {
                var props = Teltarex.VsIde.AvrStudio.Services.TargetService.CustomProgrammingTool.GetCustomProgrammingToolPropertiesFromProject(ProjectMgr.GetProjectProperty);
                Teltarex.VsIde.AvrStudio.Services.TargetService.CustomProgrammingTool.ProgramWithCustomTool(props.Command, props.Timeout);
            });
            return true;
        }
    }
}
