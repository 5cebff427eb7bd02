/*
 * Upgrades a project from the 6.0 format to 6.1. Upgrade stores the node and takes a backup
 * through the base class. It then renames math library entries in every C and C++ configuration,
 * writes the new version and saves. Errors in the library step are reported as a status and do not
 * stop the version bump or the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Properties;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader
{
    public class AvrProject6Dot0To6Dot1ReleaseUpgrader : AvrProjectBaseUpgrader, IProjectFileUpgrader
    {
        #region Properties

        public AvrProjectVersion OldVersion
        {
            get { return AvrProjectUpgraderFactory.Avr6Dot0BetaProjectVersion; }
        }

        public AvrProjectVersion NewVersion { get { return AvrProjectUpgraderFactory.Avr6Dot1ProjectVersion; } }

        #endregion
        #region Members

        private AvrProjectNode _projectNode;
        
        #endregion

        public UpgradeState Upgrade(AvrProjectNode projectNode, UpgradeState previousUpgradeState)
        {
            _projectNode = projectNode;
            UpgradeState upgradeState = TakeBackup(_projectNode, OldVersion, NewVersion, previousUpgradeState);
            UpdateLibraries();
            _projectNode.SetProjectProperty(ProjectPropertyNames.ProjectVersion, NewVersion.ToString());
            _projectNode.SaveProject();
            return upgradeState;
        }

        private void UpdateLibraries()
        {
            try
            {
                string projectLanguage = _projectNode.BuildProject.GetPropertyValue(ProjectPropertyNames.Language);
                string deviceName = _projectNode.BuildProject.GetPropertyValue(ProjectPropertyNames.AvrDevice);
                foreach (string configurationName in _projectNode.ConfigProvider.GetConfigurationNames())
                {
                    // Reset for each configuration, so options parsed for one configuration are
                    // never reused for the next.
                    ProjectToolchainOptions toolchainOptions = null;
                    AvrProjectConfig config = _projectNode.ConfigProvider.GetConfig(configurationName);
                    if (config != null)
                    {
                        string toolChainSettingsXml = config.GetConfigurationProperty("ToolchainSettings", true, true);

                        // The language text is compared case-sensitively with the enum names C and
                        // CPP. Any other language leaves the options null and the configuration
                        // unchanged.
                        if (projectLanguage.Equals(Language.C.ToString()))
                        {
                            toolchainOptions = ((ICCompilerToolchain)_projectNode.GetCurrentToolchain()).CreateProjectToolchainOptions(toolChainSettingsXml, deviceName);
                        }
                        else if (projectLanguage.Equals(Language.CPP.ToString()))
                        {
                            toolchainOptions = ((ICppCompilerToolchain)_projectNode.GetCurrentToolchain()).CreateProjectToolchainOptions(toolChainSettingsXml, deviceName);
                        }

                        if (toolchainOptions != null)
                        {
                            // Example: a list holding m ends up holding libm instead. A list
                            // holding both m and libm.a also ends with a single libm, and a list
                            // with only libm is left as it is.
                            if (toolchainOptions.Linker.Libraries.Contains("m") || toolchainOptions.Linker.Libraries.Contains("libm.a"))
                            {
                                toolchainOptions.Linker.Libraries.Remove("m");
                                toolchainOptions.Linker.Libraries.Remove("libm.a");
                                toolchainOptions.Linker.Libraries.Add("libm");
                            }

                            // ToolchainSettings is rewritten for every parsed configuration, even
                            // when no library changed.
                            config.RemoveConfigurationProperty("ToolchainSettings", true);
                            config.SetConfigurationProperty("ToolchainSettings", toolchainOptions.ToString());

                            string usesExternalMakeFile = config.GetConfigurationProperty("UsesExternalMakeFile", true, true);
                            // Boolean.Parse accepts only true or false, ignoring case. Any other
                            // text throws, and the catch then ends the loop for the remaining
                            // configurations.
                            if(!string.IsNullOrEmpty(usesExternalMakeFile) && (Boolean.Parse(usesExternalMakeFile) == true))
                            {
                                config.SetConfigurationProperty("BuildTarget", "all");
                                config.SetConfigurationProperty("CleanTarget", "clean");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(
                                                                   12000,
                                                                   StatusSeverity.Error,
                                                                   string.Format("Error in updating the Library names : {0} ", ex.InnerException)));
            }            
        }
    }
}
