/*
 * Reacts to Visual Studio project and solution events for projects that use the ARM GCC
 * toolchains. One lazily created instance holds the DTE automation object. A created project gets
 * the toolchain's default flags when its toolchain name is supported. After SubscribeToOpenEvent
 * has been called, opening a solution rewrites the stored toolchain settings of every SAM project.
 * In each configuration, absolute include paths under the toolchain package base path become
 * $(ToolchainDir)-relative, a legacy device define is added for SAM4L parts, and the project is
 * saved.
 */
namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.StudioEvents
{
    using System;
    using System.Linq;
    using System.Runtime;
    using System.Collections.Generic;

    using EnvDTE;

    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using global::ObvaFen.Extensibility.Toolchain;

    using global::ObvaFen.Services;
    using global::ObvaFen.Services.Device;

    using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain;
    using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.C;
    using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper;
    using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper.Gcc;

    /// <summary>
    /// Class for handling the studio IDE events
    /// </summary>
    public class StudioEvents
    {
        /// <summary>
        /// To list all the ARMGCC toolchain package names
        /// </summary>
        private readonly List<string> _supportedToolchainNames = new List<string>(ToolchainNames.SupportedToolchainNames);

        /// <summary>
        /// DTE object
        /// </summary>
        private DTE _dte;

        /// <summary>
        /// Events object
        /// </summary>
        private Events _events;

        /// <summary>
        /// Kept in a field, together with _events, so the event source object stays referenced
        /// while the Opened handler is attached.
        /// </summary>
        private SolutionEvents _solutionEvents;

        /// <summary>
        /// instance 
        /// </summary>
        private static StudioEvents _instance = null;

        /// <summary>
        /// Guards lazy creation so concurrent first calls to Instance still produce a single
        /// StudioEvents object.
        /// </summary>
        private static readonly object LockObject = new object();
        public static StudioEvents Instance
        {
            get
            {
                lock (LockObject)
                {
                    if (_instance == null)
                    {
                        // The status service is passed in, but the constructor does not store it;
                        // errors later go straight to ATServiceProvider.StatusService.
                        _instance = new StudioEvents(ATServiceProvider.StatusService);
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// Private, so all callers share the instance from Instance. _dte is null when the global
        /// service does not return a DTE, and SubscribeToOpenEvent then does nothing.
        /// </summary>
        private StudioEvents(IStatusReportService statusReportService)
        {
            this._dte = Package.GetGlobalService(typeof(SDTE)) as DTE;
        }

        /// <summary>
        /// Must run before a solution is opened for SolutionEvents_Opened to fire. Each call
        /// attaches the handler again, because += adds another subscription.
        /// </summary>
        public void SubscribeToOpenEvent()
        {
            if (_dte == null)
            {
                return;
            }
            _events = _dte.Events;
            _solutionEvents = _events.SolutionEvents;
            _solutionEvents.Opened += SolutionEvents_Opened;
        }

        public void StudioEventsService_OnProjectCreated(ProjectCreatedEventArgs e)
        {
            IProjectHandle projectHandle = e.ProjectHandle;
            // A null handle or null toolchain name skips the work, as does a name missing from
            // SupportedToolchainNames. Nothing is thrown in those cases.
            if (projectHandle?.ToolchainName != null && _supportedToolchainNames.Contains(projectHandle.ToolchainName))
            {
                UpdateToolchainFlags updateToolchainFlags = UpdateToolchainFlags.Create(projectHandle);
                if (updateToolchainFlags == null)
                {
                    // Raised explicitly so a failed Create surfaces here rather than as a bare
                    // dereference on the next line.
                    throw new NullReferenceException("UpdateToolchainFlags");
                }

                updateToolchainFlags.AddDefaultToolChainFlags();
            }
        }

        /// <summary>
        /// Any exception, including one from a project whose device name does not resolve, ends the
        /// whole loop. It is reported only as a warning, so projects after the failing one are left
        /// unchanged.
        /// </summary>
        private void SolutionEvents_Opened()
        {
            try
            {
                /*This event is required since the ASF 3.2.4 when migrating it caused a massive assert of obsolete paths*/
                foreach (Project project in _dte.Solution.Projects)
                {
                    var projectHandle = project.Object as IProjectHandle;
                    if (projectHandle != null)
                    {
                        IDevice device = ATServiceProvider.DeviceService.GetDeviceFromName(projectHandle.DeviceName);
                        // Only devices whose name contains SAM in any letter case are rewritten;
                        // all other projects keep their settings.
                        if (device.Name.IndexOf("SAM", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            /*Convert into relative path w.r.t ToolchainDir*/
                            foreach (string configName in projectHandle.GetConfigNames())
                            {
                                string toolchainSettings = projectHandle.GetProperty("ToolchainSettings", configName);
                                IToolchain toolchain = new ArmGcc32BitToolchainProvider().Create(projectHandle.ToolchainName);
                                ToolchainUtilityHelper.SetFlavouredBasePath(toolchain, projectHandle);

                                // Options are parsed through CCompilerToolchain for every project
                                // here, whatever its language.
                                ProjectToolchainOptions projectToolchainOptions = (toolchain as CCompilerToolchain).CreateProjectToolchainOptions(toolchainSettings, projectHandle.DeviceName);
                                if (projectToolchainOptions.CCompiler != null && projectToolchainOptions.CCompiler.IncludePaths != null)
                                {
                                    // Plain text replacement of the package base path. For
                                    // example, with base path C:\tc\arm, the include
                                    // C:\tc\arm\CMSIS\Include becomes
                                    // $(ToolchainDir)\CMSIS\Include. Paths outside the base path
                                    // stay as they are.
                                    projectToolchainOptions.CCompiler.IncludePaths = projectToolchainOptions.CCompiler.IncludePaths.Select(path => path.Replace(ToolchainUtilityHelper.GetToolchainPackage(toolchain, projectHandle).BasePath, "$(ToolchainDir)")).ToList();
                                    AddLegacyDeviceMarco(projectToolchainOptions.CCompiler, device);
                                }

                                if (projectToolchainOptions.Assembler != null && projectToolchainOptions.Assembler.IncludePaths != null)
                                {
                                    projectToolchainOptions.Assembler.IncludePaths = projectToolchainOptions.Assembler.IncludePaths.Select(path => path.Replace(ToolchainUtilityHelper.GetToolchainPackage(toolchain, projectHandle).BasePath, "$(ToolchainDir)")).ToList();
                                    AddLegacyDeviceMarco(projectToolchainOptions.Assembler, device);
                                }

                                if (projectToolchainOptions.PreprocessingAssembler != null && projectToolchainOptions.PreprocessingAssembler.IncludePaths != null)
                                {
                                    projectToolchainOptions.PreprocessingAssembler.IncludePaths = projectToolchainOptions.PreprocessingAssembler.IncludePaths.Select(path => path.Replace(ToolchainUtilityHelper.GetToolchainPackage(toolchain, projectHandle).BasePath, "$(ToolchainDir)")).ToList();
                                    AddLegacyDeviceMarco(projectToolchainOptions.PreprocessingAssembler, device);
                                }

                                if (projectToolchainOptions.CppCompiler != null && projectToolchainOptions.CppCompiler.IncludePaths != null)
                                {
                                    projectToolchainOptions.CppCompiler.IncludePaths = projectToolchainOptions.CppCompiler.IncludePaths.Select(path => path.Replace(ToolchainUtilityHelper.GetToolchainPackage(toolchain, projectHandle).BasePath, "$(ToolchainDir)")).ToList();
                                    AddLegacyDeviceMarco(projectToolchainOptions.CppCompiler, device);
                                }

                                // Writes the rewritten options back for this configuration only.
                                // The project is then saved once per configuration, inside the
                                // loop.
                                projectHandle.SetProperty("ToolchainSettings", projectToolchainOptions.ToString(), configName);
                                project.Save("");
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ATServiceProvider.StatusService.ReportWarning("Error updating project settings:" + exception.Message);
            }
        }

        /// <summary>
        /// Appends a define built from the upper-cased device name. For device sam4ls4c it adds "
        /// -D__SAM4LS4C__". The family must be SAM4L and the name must contain SAM4L. Option sets
        /// whose text form contains Assembler are skipped. The flag is not added when already
        /// present, so reopening the solution does not duplicate it.
        /// </summary>
        private static void AddLegacyDeviceMarco(OptionsBase optionsBase, IDevice device)
        {
            if (device.Family == "SAM4L" && device.Name.IndexOf("SAM4L", StringComparison.OrdinalIgnoreCase) >= 0 && !optionsBase.ToString().Contains("Assembler") && !optionsBase.MiscellaneousSettings.Contains(" -D__" + device.Name.ToUpper() + "__"))
            {
                optionsBase.MiscellaneousSettings = optionsBase.MiscellaneousSettings + " -D__" + device.Name.ToUpper() + "__";
            }
        }
    }
}
