/*
 * Raises a project from the 5.1 release version to the 6.0 beta version by rewriting the stored
 * assembler debug levels in each configuration's toolchain settings, stamping the new
 * ProjectVersion and saving. Upgrade keeps the project node in a field that
 * UpdateAssemblerDebugLevels reads, so the two share that state and Upgrade must set it first.
 * Errors while rewriting debug levels are reported as a status error rather than thrown, so the
 * version stamp and the save still happen.
 */
using System;
using System.Diagnostics;

using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader
{
    public class AvrProject5Dot1To6Dot0BetaUpgrader : AvrProjectBaseUpgrader, IProjectFileUpgrader
    {
        /// <summary>
        /// Set only by Upgrade and read by UpdateAssemblerDebugLevels, which fails inside its try
        /// block and reports an error if it is called while this is still null.
        /// </summary>
        private AvrProjectNode _projectNode;

        public UpgradeState Upgrade(AvrProjectNode projectNode, UpgradeState previousUpgradeState)
        {
            _projectNode = projectNode;
            // As this change affect the existing project behaviour, updating the existing assembler debug levels only during upgrade. 
            UpdateAssemblerDebugLevels();
            // Runs after the debug level rewrite so that the single SaveProject below writes both
            // changes.
            _projectNode.SetProjectProperty("ProjectVersion", NewVersion.ToString());
            _projectNode.SaveProject();
            UpgradeState upgradeState = previousUpgradeState;
            // Outside an import sequence the returned state asks for the pack infrastructure
            // upgrade; during an import the incoming pack state is returned as it came.
            if (IsImportSequence != true)
            {
                upgradeState.UpgradeToPackInfraState = UpgradeState.PackInfrastructureUpgradeState.Required;
            }
            return upgradeState;
        }

        //Upgrade logic for assembler debug levels
        public void UpdateAssemblerDebugLevels()
        {
            // Any exception here, including one from the casts to the C or C++ toolchain
            // interfaces, ends the loop early, while configurations already rewritten keep their
            // new settings.
            try
            {
                string currentLanguage = _projectNode.BuildProject.GetPropertyValue("Language");
                string deviceId = _projectNode.BuildProject.GetPropertyValue("avrdevice");
                IDevice device = null;
                // Stays NONE when the device service or the device is missing, and then neither
                // platform branch matches, so no configuration is changed.
                Platforms platforms = Platforms.NONE;
                var deviceService = ATServiceProvider.DeviceService;
                if (deviceService != null)
                {
                    device = deviceService.GetDeviceFromName(deviceId);
                    if (device != null)
                    {
                        platforms = deviceService.GetPlatform(device.Name);
                    }
                }
                foreach (string configName in _projectNode.ConfigProvider.GetConfigurationNames())
                {
                    ProjectToolchainOptions projectToolchainOptions = null;
                    AvrProjectConfig avrProjectConfig = _projectNode.ConfigProvider.GetConfig(configName);
                    if (avrProjectConfig != null)
                    {
                        string toolChain = avrProjectConfig.GetConfigurationProperty("ToolchainSettings", true, true);
                        // Only C and CPP projects get parsed options; for any other Language value
                        // the options stay null and both platform branches skip this
                        // configuration.
                        if (currentLanguage.Equals(Language.C.ToString()))
                        {
                            projectToolchainOptions = ((ICCompilerToolchain)_projectNode.GetCurrentToolchain()).CreateProjectToolchainOptions(toolChain, deviceId);
                        }
                        else if (currentLanguage.Equals(Language.CPP.ToString()))
                        {
                            projectToolchainOptions = ((ICppCompilerToolchain)_projectNode.GetCurrentToolchain()).CreateProjectToolchainOptions(toolChain, deviceId);
                        }

                        if (platforms.Equals(Platforms.AVR8))
                        {
                            if (projectToolchainOptions != null)
                            {
                                // Only levels that are not "None" are rewritten, so an explicitly
                                // disabled level survives: "None" stays "None", while any other
                                // value becomes "Default (-Wa,-g)".
                                if (projectToolchainOptions.Assembler.DebugLevel != "None")
                                {
                                    projectToolchainOptions.Assembler.DebugLevel = "Default (-Wa,-g)";
                                }
                                // The stored settings are removed and then replaced by the
                                // serialized edited options.
                                avrProjectConfig.RemoveConfigurationProperty("ToolchainSettings", true);
                                avrProjectConfig.SetConfigurationProperty("ToolchainSettings", projectToolchainOptions.ToString());
                            }
                        }
                        else if (platforms.Equals(Platforms.AVR32))
                        {
                            if (projectToolchainOptions != null)
                            {
                                // AVR32 rewrites two tools, the plain assembler to "Default (-g)"
                                // and the preprocessing assembler to "Default (-Wa,-g)", each only
                                // when it is not "None".
                                if (projectToolchainOptions.Assembler.DebugLevel != "None")
                                {
                                    projectToolchainOptions.Assembler.DebugLevel = "Default (-g)";
                                }
                                if (projectToolchainOptions.PreprocessingAssembler.DebugLevel != "None")
                                {
                                    projectToolchainOptions.PreprocessingAssembler.DebugLevel = "Default (-Wa,-g)";
                                }
                                avrProjectConfig.RemoveConfigurationProperty("ToolchainSettings", true);
                                avrProjectConfig.SetConfigurationProperty("ToolchainSettings", projectToolchainOptions.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(12000, StatusSeverity.Error, string.Format("Error in updating the Debug Levels : {0} ", exception.InnerException)));
            }
        }

        public AvrProjectVersion OldVersion
        {
            get { return AvrProjectUpgraderFactory.Avr5Dot1ReleaseProjectVersion; }
        }

        public AvrProjectVersion NewVersion
        {
            get { return AvrProjectUpgraderFactory.Avr6Dot0BetaProjectVersion; }
        }
    }
}
