/*
 * Decides whether a project can be launched for debugging and, when it can, binds the project's
 * device to a connected debug tool. PrepareForLaunch runs its checks in a fixed order and stops at
 * the first failure, usually after a dialog or an errorText message. The checks are: backend tools
 * present, device known, output file on disk, GDB setup, executable output type, tool match. The
 * chosen tool, output path, launch port name and tool instance settings are kept in fields and
 * read back through the properties at the end of the class. When no tool matches,
 * SelectAToolOrOpenPropertiesPage gets one chance to pick a tool before the match is retried.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.Project.Management.GdbSelection;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using EnvDTE;

using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public class DebugLaunchPreparer
    {
        readonly AvrProjectNode projectNode;
        readonly IDeviceInfoService deviceInfoService;
        readonly TargetService targetService;
        readonly IToolInfoService toolInfoService;
        /// <summary>
        /// Only tool selection reads this flag. With it set, the tool comes from the automation
        /// configuration instead of the tool properties page. The other checks still show their
        /// dialogs.
        /// </summary>
        readonly bool suppressUi;

        private string errorText;
        /// <summary>
        /// Never cleared by this class, so TryFindToolAndLaunchPort skips its search when an
        /// earlier call on the same instance already found a tool.
        /// </summary>
        KnownTool tool;
        IDevice device;
        string launchPortName;
        string outputFilePath;
        /// <summary>
        /// Settings sent to the tool at registration. They are filled from tool defaults, the
        /// project settings or a selection, then extended with the GDB properties.
        /// </summary>
        ToolInstanceInfo toolInstanceInfo;


        public DebugLaunchPreparer(AvrProjectNode projectNode, IDeviceInfoService deviceInfoService, ITargetService targetService, IToolInfoService toolInfoService, bool suppressUI)
        {
            this.projectNode = projectNode;
            this.deviceInfoService = deviceInfoService;
            // The cast gives null for any other ITargetService implementation; GetCurrentTools
            // then returns no tools and PrepareForLaunch stops at its first check.
            this.targetService = targetService as TargetService;
            this.toolInfoService = toolInfoService;
            this.suppressUi = suppressUI;
        }

        public bool PrepareForLaunch()
        {
            // Cleared on each call so ErrorText reflects only this attempt. The no-tools case
            // below leaves it empty and reports only through the dialog.
            errorText = string.Empty;
            if (this.GetCurrentTools().Count() == 0)
            {
                ATServiceProvider.DialogService.ShowDialog(null, "Backend agent is not running (no tools available).", ATServiceProvider.StudioInfoService.DisplayName, DialogButtonSet.Continue, DialogIcon.Error);
                return false;
            }
            // Stores the resolved device in the field, which TryFindToolAndLaunchPort needs for
            // its single-device match and for the launch port name.
            if (!TryGetDevice(out device))
            {
                return false;
            }

            if (!TrySetOutputFilePath())
            {
                return false;
            }

            // Runs after the output path check, so a missing output file is reported before any
            // GDB problem.
            if (!VerifyGdbSelection())
            {
                DoGdbVerficationFailedActions();
                return false;
            }

            if (!CheckSupportedBinaryFormat())
            {
                return false;
            }

            // A failed match offers one selection. It can only succeed when suppressUi is set,
            // because the interactive branch always returns false after opening the properties
            // page. The retry then reads the project tool setting that the selection just stored.
            if (!TryFindToolAndLaunchPort(device))
            {
                IKnownTool userChosenTool;
                if (!SelectAToolOrOpenPropertiesPage(out userChosenTool))
                {
                    return false;
                }

                if (!TryFindToolAndLaunchPort(device))
                {
                    errorText = "Failed to launch. Did not find matching tool"; // should not happen after user chooser
                    return false;
                }
            }

            // TryFindToolAndLaunchPort returns true only with tool set, so reaching here means
            // success.
            return (tool != null);
        }

        /// <summary>
        /// Check for executable file as boundary image/data is not supported yet
        /// </summary>
        /// <returns></returns>
        internal bool CheckSupportedBinaryFormat()
        {
            // An empty or missing OutputType passes. Otherwise the comparison ignores case, so
            // 'executable' passes and any other type fails.
            string outputType = projectNode.GetProjectProperty("OutputType");
            string outputFile = projectNode.GetProjectProperty("OutputFileName") + projectNode.GetProjectProperty("OutputFileExtension"); 
            if (!string.IsNullOrEmpty(outputType) && string.Compare(outputType, "Executable", true) != 0)
            {
                string errorMessage = "Unable to start program " + outputFile + ". The specified file is an unrecognized or unsupported binary format.";

                var srv = ATServiceProvider.DialogService;
                // Without a dialog service the failure is silent and errorText is left unchanged.
                if (srv != null)
                {
                    srv.ShowDialog(null, errorMessage, ATServiceProvider.StudioInfoService.DisplayName, null, DialogIcon.Warning);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// There are two output file name settings,
        /// </summary>
        /// <returns></returns>
        internal bool TrySetOutputFilePath()
        {
            // When present, the value must be 'true' or 'false' in any letter case, or
            // Boolean.Parse throws a FormatException.
            string usesExternalMakeFileProp = projectNode.GetProjectProperty("UsesExternalMakeFile");
            string xtrn = null;
            if (usesExternalMakeFileProp != null && Boolean.Parse(usesExternalMakeFileProp))
            {
                // With an external makefile the name comes from the project name with its
                // extension replaced; e.g. ProjectName 'Blink' and extension '.elf' give
                // 'Blink.elf'.
                xtrn = Path.ChangeExtension(projectNode.ProjectName, projectNode.GetProjectProperty("OutputFileExtension"));
            }
            else
            {
                xtrn = projectNode.GetProjectProperty("OutputFileName") + projectNode.GetProjectProperty("OutputFileExtension");
            }
            
            var outputDirectory = projectNode.GetProjectProperty("OutputDirectory");
            // A relative directory such as 'Debug' is resolved under the project folder.
            if (!Path.IsPathRooted(outputDirectory))
            {
                outputDirectory = Path.Combine(projectNode.ProjectFolder, outputDirectory);
            }
            
            if (xtrn == null || outputDirectory == null)
            {
                errorText = "Output File/Directory information missing in the project file";
                return false;
            }

            // Assigned before the existence check, so OutputFilePath holds the expected path even
            // when the file is missing.
            outputFilePath = Path.Combine(outputDirectory, xtrn);

            if (!File.Exists(outputFilePath))
            {
                errorText = "Failed to launch. Missing file: " + outputFilePath;
                var srv = ATServiceProvider.DialogService;
                if (srv != null)
                {
                    srv.ShowDialog(null, errorText, ATServiceProvider.StudioInfoService.DisplayName, null, DialogIcon.Warning);
                }

                return false;
            }
            return true;
        }

        internal bool TryGetDevice(out IDevice device)
        {
            // The name comes from the project platform settings, and IDeviceInfoService decides
            // whether it is known.
            string deviceName = projectNode.PlatformSettings.DeviceName;
            device = this.deviceInfoService.GetDeviceFromName(deviceName);

            if (device == null)
            {
                errorText = "Failed to launch. Using unsupported device: " + deviceName;
                return false;
            }
            return true;
        }

        private bool VerifyGdbSelection()
        {
            // With GDB disabled nothing else is checked.
            var settings = new GdbProjectSettingsManager(projectNode);
            if (!settings.UseGdb)
            {
                return true;
            }

            // Only the first tuple item, the console GDB path, must be a non-blank path to an
            // existing file.
            var gdbPath = GetGdbPath().Item1;
            if (!string.IsNullOrWhiteSpace(gdbPath) && File.Exists(gdbPath))
            {
                return true;
            }

            return false;
        }

        private void DoGdbVerficationFailedActions()
        {
            // Activates the advanced property page and then shows the error. The same text also
            // goes to errorText for callers that read ErrorText.
            ProjectConfigEx.ActivateAdvancedPage(projectNode);

            ATServiceProvider.DialogService.ShowDialog(null, "The project is set to use GDB for debugging. However, Studio could not locate GDB at the configured location. To launch, disable use of GDB or configure correct path.", ATServiceProvider.StudioInfoService.DisplayName,
                DialogButtonSet.Continue, DialogIcon.Error);

            errorText = "The project is set to use GDB for debugging. However, Studio could not locate GDB at the configured location. To launch, disable use of GDB or configure correct path.";
        }

        /// <summary>
        /// Ensures the project has a tool type. A null or typeless project instance triggers
        /// SelectAToolOrOpenPropertiesPage, and a successful selection returns true. A typed
        /// instance is cached in toolInstanceInfo.
        /// </summary>
        internal bool VerifyProjectHasTool()
        {
            ToolInstanceInfo ti = projectNode.PlatformSettings.ToolInstanceInfo;
            if (ti == null)
            {
                IKnownTool userChosenTool;
                if (!SelectAToolOrOpenPropertiesPage(out userChosenTool))
                {
                    return false;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(ti.getToolType()))
                {
                    IKnownTool userChosenTool;
                    if (!SelectAToolOrOpenPropertiesPage(out userChosenTool))
                    {
                        errorText = "No debug tool is selected"; // should not happen after user chooser
                        return false;
                    }
                }
                else
                {
                    toolInstanceInfo = ti;
                }
            }

            return true;
        }

        internal bool TryFindToolAndLaunchPort(IDevice device)
        {
            var tools = GetCurrentTools();
            // The interface stored in the project. The auto-pick branch and the no-props check
            // below may replace it.
            string selectedIf = projectNode.GetProjectProperty("avrtoolinterface");
            ToolInstanceInfo projectTi = projectNode.PlatformSettings.ToolInstanceInfo;
            if (tool == null)
            {
                // if a specific debugger is stored for the project - seek first for a match of known tool serial without knowing its type.
                if (projectTi != null)
                {
                    // Both the tool type and the serial number must equal the stored ones, so the
                    // same tool type with a different serial is not matched.
                    tool = tools.FirstOrDefault(t => t.ToolInfo.Type == projectTi.getToolType() && t.ToolSerialNumber == projectTi.SerialNumber);
                }

                if (tool == null)
                {
                    var opts = TargetService.GetTargetManagerOptions();
                    // Auto-picking happens only when the target manager options allow it and this
                    // preparer has no tool instance info yet, such as one set by a selection.
                    if (opts != null && opts.PickAvailDebugger && ToolInstanceInfo == null)
                    {
                        string devName;

                        //check if there is a tool ready
                        var readyTool = tools.FirstOrDefault(t => t.ToolSdk.GetSingleDevice(out devName) && devName.ToLower() == device.Name.ToLower());
                        if (readyTool != null)
                        {
                            tool = readyTool;
                            // Starts from the ready tool's defaults, then copies every non-empty
                            // generic property and the Modules object from the project instance
                            // when one exists.
                            toolInstanceInfo = tool.GetDefaultSettings();
                            foreach (string gp in PlatformSettingsDataSource.genericProps)
                            {
                                // projectTi may be null on this path.
                                string gv = projectTi != null ? projectTi.GetPropertyString(gp) : null;
                                if(!string.IsNullOrEmpty(gv))
                                {
                                    toolInstanceInfo.SetProperty(gp, gv);
                                }
                            }

                            Object modules = projectTi != null ? projectTi.GetPropertyObject("Modules") : null;
                            if (modules != null)
                            {
                                toolInstanceInfo.SetProperty("Modules", modules);
                            }                         
                            // The interface now comes from the new instance and overrides the one
                            // read from the project.
                            selectedIf = toolInstanceInfo.GetInterface().ToString(); 
                        }
                    }
                }
            }

            // if no interface was stored, use default
            if (tool != null && !tool.ToolInfo.HasProps())
            {
                // Clearing the interface makes the later SetInterface call be skipped, so the
                // instance keeps its own interface.
                selectedIf = null;
            }

            // Falls back to the project's current instance when neither a selection nor the
            // auto-pick supplied one.
            if (toolInstanceInfo == null)
            {
                // the "current" settings - different fom what we try
                toolInstanceInfo = projectNode.PlatformSettings.ToolInstanceInfo;
            }

            if (tool != null)
            {
                // For example, tool 'ToolA' and device 'DevX' give 'ToolA#DevX'.
                launchPortName = string.Format("{0}#{1}", tool.Name, device.Name);

                var settings = new GdbProjectSettingsManager(projectNode);
                bool gdb = settings.UseGdb;
                // The GDB settings are written into the instance every time a tool is found,
                // whichever path supplied it.
                var config = GdbPathResolver.GetGdbEnvironment(projectNode);

                toolInstanceInfo.SetProperty("UseGdb", gdb);
                toolInstanceInfo.SetProperty("GdbLocation", config.Item1); // console part
                toolInstanceInfo.SetProperty("GdbXPath", config.Item3); // xrouter part
                toolInstanceInfo.SetProperty("GdbXEnv", config.Item4); // xrouter part
                toolInstanceInfo.SetProperty("GdbStartupCmd", GetGdbStartupCommand());

                if (!string.IsNullOrEmpty(selectedIf))
                {
                    toolInstanceInfo.SetInterface(selectedIf);
                }
        
                {
                    // Registration works on a new instance built from the dictionary plus the
                    // values read from the project file, not on toolInstanceInfo itself.
                    var newTi = new ToolInstanceInfo(toolInstanceInfo.getDictCopy());

                    // set the properties from project
                    newTi.SetPropertiesReadFromProjectFile(toolInstanceInfo);

                    // The tool receives the device name, the interface string, target-format
                    // options whose form depends on tool.IsSegger(), the debug options and the
                    // project info. The casts throw if those methods return another dictionary
                    // type.
                    tool.RegisterDevice(device.Name, 
                                        newTi.GetInterfaceString(),
                                        (Dictionary<string, Object>)newTi.GetOptionsInTargetFormat(tool.IsSegger()),
                                        (Dictionary<string, Object>)newTi.GetDebugOptions(),
                                        new ProjectInfo(projectNode)
                                        );
                }
            }
            else
            {
                errorText = "Failed to launch. Did not find matching target"; // should not happen after user chooser
                return false;
            }
            return true;
        }

        private Tuple<string, string, string, string> GetGdbPath()
        {
            return GdbPathResolver.GetGdbEnvironment(this.projectNode);
        }

        private string GetGdbStartupCommand()
        {
            return GdbPathResolver.GetGdbStartupCommand(this.projectNode);
        }

        /// <summary>
        /// Joins the names of all startup projects with no separator, so 'A' and 'B' give 'AB'. A
        /// missing SolutionBuild or startup list gives an empty string.
        /// </summary>
        private static string GetStartupProjectName(EnvDTE._DTE myDte)
        {
            string projectName = string.Empty;

            EnvDTE.SolutionBuild solutionBuild = myDte.Solution.SolutionBuild;
            if (solutionBuild == null)
            {
                return projectName;
            }

            if (solutionBuild.StartupProjects == null)
            {
                return projectName;
            }

            // should be only one
            foreach (string projName in (Array)solutionBuild.StartupProjects)
            {
                projectName += projName;
            }

            return projectName;
        }

        /// <summary>
        /// Overridable selection step. With suppressUi it picks the first current tool whose name
        /// equals the automation tool name, stores a default instance for it in both the project
        /// settings and toolInstanceInfo, and returns true; no match returns false. Without
        /// suppressUi it opens the tool properties page, shows a dialog and always returns false.
        /// </summary>
        protected internal virtual bool SelectAToolOrOpenPropertiesPage(out IKnownTool userChosenTool)
        {
            userChosenTool = null;

            if (suppressUi)
            {
                foreach (KnownTool tool in GetCurrentTools())
                {
                    if (tool.Name == AutomationConfiguration.Instance.ToolSelectedOnFirstDebug.getToolName())
                    {
                        userChosenTool = tool;
                        projectNode.PlatformSettings.ToolInstanceInfo = toolInstanceInfo = ToolInstanceInfo.CreateDefaultToolInstance(tool, DeviceName);
                        return true;
                    }
                }

                // if no tool was found, return false
                return false;
            }
            else
            {
                ProjectConfigEx.ActivateToolProperties(projectNode);
                
                ATServiceProvider.DialogService.ShowDialog(null, "Please select a connected tool and interface and try again.", ATServiceProvider.StudioInfoService.DisplayName,
                                                                                DialogButtonSet.Continue, DialogIcon.Error);
                errorText = "Please select a connected tool and interface and try again.";
                return false;
            }

        }

        /// <summary>
        /// Gives an empty sequence when no TargetService was supplied, so callers need no null
        /// check.
        /// </summary>
        private IEnumerable<KnownTool> GetCurrentTools()
        {
            if (targetService == null)
            {
                return Enumerable.Empty<KnownTool>();
            }

            return targetService.GetTools();
        }

        public string ErrorText { get { return this.errorText; } }
        public KnownTool Tool { get { return this.tool; } }
        public string LaunchPortName { get { return this.launchPortName; } }
        public string OutputFilePath { get { return this.outputFilePath; } }
        /// <summary>
        /// Read live from the project settings, not from the device resolved during
        /// PrepareForLaunch.
        /// </summary>
        public string DeviceName { get { return projectNode.PlatformSettings.DeviceName; } }
        public ToolInstanceInfo ToolInstanceInfo { get { return toolInstanceInfo; } }
    }
}
