/*
 * Upgrades a 5.0 project file to the 5.1 format. Upgrade is the entry point: it backs up the file
 * unless importing, stores the node in a field, maps the old toolchain name, picks a toolchain
 * flavour, then rewrites each configuration's ToolchainSettings for memory settings, the math
 * library and the assembler include file, and finally stamps the new version and saves. The
 * per-configuration helpers read the node from that field, so they work only after Upgrade has set
 * it. Each helper catches its own exceptions and reports them through the status service, so a
 * failing helper does not abort the rest of the upgrade.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Utilities;
using Teltarex.VsIde.AvrStudio.Project.Properties;
using Teltarex.VsIde.AvrStudio.Project.Toolchain.Migration;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.Win32;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader
{
    /// <summary>
    /// This class is used to upgrade the project from 5.0 to 5.1
    /// </summary>
    public class AvrProject5Dot0To5Dot1ReleaseUpgrader : AvrProjectBaseUpgrader, IProjectFileUpgrader
    {
        #region [ Member variables ]
        /// <summary>
        /// Project being upgraded; set by Upgrade and read by the instance helpers. It stays null
        /// until then, so calling HandleMemorySettingsDuringProjectUpgrade or AddMathLibrary first
        /// fails inside their try block and only yields an error status.
        /// </summary>
        private AvrProjectNode _projectNode;
        /// <summary>
        /// Represents the AS5.0 installation directory    
        /// </summary>
        private const string RegEntryInstallDir = "InstallDir";
        #endregion

        #region [ Methods ]

        /// <summary>
        /// Handles memory settings during project upgrade
        /// </summary>
        public void HandleMemorySettingsDuringProjectUpgrade()
        {
            try
            {
                // The language check is case-sensitive: only the exact text ASSEMBLY is skipped.
                // Languages other than C and CPP fall through both branches below and leave their
                // configurations untouched.
                string projectLanguage = _projectNode.BuildProject.GetPropertyValue(ProjectPropertyNames.Language);

                if (!string.IsNullOrEmpty(projectLanguage) && !projectLanguage.Equals("ASSEMBLY"))
                {
                    foreach (string configurationName in _projectNode.ConfigProvider.GetConfigurationNames())
                    {
                        AvrProjectConfig config = _projectNode.ConfigProvider.GetConfig(configurationName);
                        
                        string toolChainSettingsXml = config.GetConfigurationProperty("ToolchainSettings", true, true);
                        string memorySettings = config.GetConfigurationProperty("MemorySettings", true, true);

                        bool updateMemorySegments;
                        string deviceName;

                        if (projectLanguage.Equals("C"))
                        {
                            // Parses the stored XML into options for the project's device. The
                            // cast expects the current toolchain to implement the C compiler
                            // interface; if it does not, the exception lands in the catch below.
                            ProjectToolchainOptions toolchainOptions = ((ICCompilerToolchain)_projectNode.GetCurrentToolchain()).CreateProjectToolchainOptions(toolChainSettingsXml, _projectNode.BuildProject.GetPropertyValue(ProjectPropertyNames.AvrDevice));
                            MemorySettingsUpgrader oldMemoryUpgrader = new MemorySettingsUpgrader();
                            // Turns the old memory text into segment entries and also returns,
                            // through out parameters, whether segments need updating and which
                            // device they belong to. All three values go to
                            // AddAvrStudio5MemorySettings together with the linker options.
                            IList<ImportedMemorySegment> importedSegments = oldMemoryUpgrader.ConvertToMemorySettings(memorySettings, out updateMemorySegments, out deviceName);

                            // Add new memory settings from old project memory settings
                            oldMemoryUpgrader.AddAvrStudio5MemorySettings(importedSegments, updateMemorySegments, deviceName, toolchainOptions.Linker, Language.C);

                            // MemorySettings is removed and not written back, and
                            // ToolchainSettings is rewritten from the options object. After this
                            // step the memory data survives only inside the serialized toolchain
                            // settings.
                            config.RemoveConfigurationProperty("ToolchainSettings", true);
                            config.RemoveConfigurationProperty("MemorySettings", true);
                            config.SetConfigurationProperty("ToolchainSettings", toolchainOptions.ToString());
                        }
                        else if (projectLanguage.Equals("CPP"))
                        {
                            // Same steps as the C branch; only the toolchain interface cast and
                            // the language handed to AddAvrStudio5MemorySettings differ.
                            ProjectToolchainOptions toolchainOptions = ((ICppCompilerToolchain)_projectNode.GetCurrentToolchain()).CreateProjectToolchainOptions(toolChainSettingsXml, _projectNode.BuildProject.GetPropertyValue(ProjectPropertyNames.AvrDevice));
                            MemorySettingsUpgrader oldMemoryUpgrader = new MemorySettingsUpgrader();
                            IList<ImportedMemorySegment> importedSegments = oldMemoryUpgrader.ConvertToMemorySettings(memorySettings, out updateMemorySegments, out deviceName);

                            // Add new memory settings from old project memory settings
                            oldMemoryUpgrader.AddAvrStudio5MemorySettings(importedSegments, updateMemorySegments, deviceName, toolchainOptions.Linker, Language.CPP);

                            config.RemoveConfigurationProperty("ToolchainSettings", true);
                            config.RemoveConfigurationProperty("MemorySettings", true);
                            config.SetConfigurationProperty("ToolchainSettings", toolchainOptions.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in any configuration ends the loop for the remaining ones. It is
                // reported as an error status rather than rethrown, so Upgrade goes on to its next
                // step.
                ATServiceProvider.StatusService.ReportStatus(new Status(
                                                                     12000,
                                                                     StatusSeverity.Error,
                                                                     string.Format("Failed to update the memory settings. '{0}'", ex.InnerException)));
            }
        }

        /// <summary>
        /// For assembler projects only, passes each configuration's include file path through
        /// NormalizePackPath. Unlike the other helpers, the language test here ignores case, and
        /// the device is read from the property named avrdevice.
        /// </summary>
        private void UpdateIncludeFile()
        {
            try
            {
                foreach (string configurationName in _projectNode.ConfigProvider.GetConfigurationNames())
                {
                    AvrProjectConfig config = _projectNode.ConfigProvider.GetConfig(configurationName);
                    string toolChainSettingsXml = config.GetConfigurationProperty("ToolchainSettings", true, true);

                    if (_projectNode.BuildProject.GetPropertyValue("Language").Equals("ASSEMBLY", StringComparison.OrdinalIgnoreCase))
                    {
                        // If NormalizePackPath returns null, the configuration is left as it was.
                        AssemblerToolchainOptions toolchainOptions = ((IAssemblerToolchain)_projectNode.GetCurrentToolchain()).CreateAssemblerToolchainOptions(toolChainSettingsXml, _projectNode.BuildProject.GetPropertyValue("avrdevice"));
                        var updatedIncludeFile = toolchainOptions.IncludeFile.NormalizePackPath();
                        // The settings are written only when the normalized path differs from the
                        // current one.
                        if (updatedIncludeFile != null && !updatedIncludeFile.Equals(toolchainOptions.IncludeFile))
                        {
                            toolchainOptions.IncludeFile = updatedIncludeFile;
                            config.SetConfigurationProperty("ToolchainSettings", toolchainOptions.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(
                                                                    11000,
                                                                    StatusSeverity.Error,
                                                                    string.Format("Failed to Update the Include File '{0}'", ex.InnerException)));
            }
        }

        /// <summary>
        /// Makes sure C and C++ configurations link the math library. A configuration that already
        /// lists libm.a, m or libm is left alone; otherwise m is added and ToolchainSettings is
        /// rewritten. The 6.0 to 6.1 upgrader later replaces m and libm.a with libm.
        /// </summary>
        public void AddMathLibrary()
        {
            try
            {
                string projectLanguage = _projectNode.BuildProject.GetPropertyValue(ProjectPropertyNames.Language);

                if (!string.IsNullOrEmpty(projectLanguage) && !projectLanguage.Equals("ASSEMBLY"))
                {
                    foreach (string configurationName in _projectNode.ConfigProvider.GetConfigurationNames())
                    {
                        AvrProjectConfig config = _projectNode.ConfigProvider.GetConfig(configurationName);
                        string toolChainSettingsXml = config.GetConfigurationProperty("ToolchainSettings", true, true);

                        // Stays null for any language other than C and CPP, so those
                        // configurations skip the library check entirely.
                        ProjectToolchainOptions toolchainOptions = null;
                        if (projectLanguage.Equals("C"))
                        {
                            toolchainOptions = ((ICCompilerToolchain)_projectNode.GetCurrentToolchain()).CreateProjectToolchainOptions(toolChainSettingsXml, _projectNode.BuildProject.GetPropertyValue(ProjectPropertyNames.AvrDevice));
                        }
                        else if (projectLanguage.Equals("CPP"))
                        {
                            toolchainOptions = ((ICppCompilerToolchain)_projectNode.GetCurrentToolchain()).CreateProjectToolchainOptions(toolChainSettingsXml, _projectNode.BuildProject.GetPropertyValue(ProjectPropertyNames.AvrDevice));
                        }

                        // Example: a library list holding only libc gains m, while a list already
                        // holding libm is left unchanged. Running the step twice therefore adds
                        // nothing the second time.
                        if (toolchainOptions != null && !toolchainOptions.Linker.Libraries.Contains("libm.a") && !toolchainOptions.Linker.Libraries.Contains("m") && !toolchainOptions.Linker.Libraries.Contains("libm"))
                        {
                            toolchainOptions.Linker.Libraries.Add("m");
                            config.SetConfigurationProperty("ToolchainSettings", toolchainOptions.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(
                                                                    12000,
                                                                    StatusSeverity.Error,
                                                                    string.Format("Failed to add the Math Library '{0}'", ex.InnerException)));
            }
        }

        /// <summary>
        /// The order of steps matters. The backup is taken before anything changes, and the field
        /// must be set before the helper methods run. The toolchain name and language properties
        /// must also be in place before MigrateProjectSpecificToolchain and the configuration
        /// rewrites read them.
        /// </summary>
        public UpgradeState Upgrade(AvrProjectNode projectNode, UpgradeState previousUpgradeState)
        {
            projectNode.RenameProjectFileAfterOpenend = true;
            UpgradeState upgradeState = previousUpgradeState;
            // During an import sequence no 5.0 backup is made, and the state is returned as it was
            // passed in.
            if (!IsImportSequence)
            {
                upgradeState = TakeBackupOf5Dot0ProjectFile(projectNode, previousUpgradeState);
            }

            _projectNode = projectNode;

            string projectLanguage = projectNode.GetProjectProperty(ProjectPropertyNames.Language);
            string toolChainName = projectNode.GetProjectProperty(ProjectPropertyNames.ToolchainName);

            // For memory settings, language should be chosen
            if (!string.IsNullOrEmpty(projectLanguage))
            {
                // The old toolchain name is mapped only when a language is known; otherwise the
                // name read above is kept.
                toolChainName = ToolchainSelector.GetToolchainNameByOldName(toolChainName, projectLanguage, string.Empty);
            }

            AvrProjectUpgradeHelper.SetValueIfNotExist(projectNode, ProjectPropertyNames.ToolchainName, toolChainName);
            projectNode.AddLanguageProperty();

            MigrateProjectSpecificToolchain(projectNode);

            projectNode.MigrateOutputFileGenerationSettings();
            projectNode.RemoveObsoleteProjectProperties();
            // These three steps each loop over all configurations and set ToolchainSettings
            // separately, so each one reads back what the previous step stored in the
            // configuration.
            HandleMemorySettingsDuringProjectUpgrade();
            AddMathLibrary();
            UpdateIncludeFile();
            AddAvrToolPropertyIfNotExist();

            // The version is bumped only after every step has run, and SaveProject then writes all
            // changes together.
            projectNode.SetProjectProperty(ProjectPropertyNames.ProjectVersion, NewVersion.ToString());

            projectNode.SaveProject();

            return upgradeState;
        }

        /// <summary>
        /// Add Avr Tool property if the project doesn't have it
        /// </summary>
        private void AddAvrToolPropertyIfNotExist()
        {
            // A missing property reads as null and is then created with an empty value. An
            // existing property is kept, even when it is empty.
            if (_projectNode.GetProjectProperty("avrtool") == null)
            {
                _projectNode.SetProjectProperty("avrtool", String.Empty);
            }

        }

        /// <summary>
        /// Copies the project with extension (including migrated flag)
        /// </summary>
        /// <param name="projectNode">Project node</param>
        /// <param name="previousUpgradeState">upgrade state before pack infrastructure</param>
        /// <returns>upgrade state </returns>
        private static UpgradeState TakeBackupOf5Dot0ProjectFile(AvrProjectNode projectNode, 
                                                                 UpgradeState previousUpgradeState)
        {
            // Builds the backup name by stripping the extension from the file name, then appending
            // _5_0 and the extension again. For example, app.cproj becomes app_5_0.cproj in the
            // same folder, and an existing file of that name is overwritten.
            UpgradeState returnState = previousUpgradeState;
            
            string projectFileFullPath = Path.Combine(projectNode.ProjectFolder, projectNode.ProjectFile);
            string projectPath = Path.GetDirectoryName(projectFileFullPath);

            string projectFile = Path.GetFileName(projectFileFullPath);
            string extension = Path.GetExtension(projectFile);
            
            StringBuilder platform_extension = new StringBuilder();
            if (projectFile != null && extension != null)
            {
                platform_extension.Append(projectFile.Replace(extension, string.Empty));
            }
            platform_extension.Append("_"+"5_0");
            platform_extension.Append(extension);

            if ((projectPath != null) &&
                (projectFile != null))
            {
                File.Copy(Path.Combine(projectPath, projectFile), Path.Combine(projectPath, platform_extension.ToString()), true);
            }
            // Records that the pack infrastructure upgrade is still needed and that a backup
            // exists. The 6.2 to 7.0 upgrader adds device components only when it sees Required.
            returnState.UpgradeToPackInfraState = UpgradeState.PackInfrastructureUpgradeState.Required;
            returnState.ProjectFileBackedup = true;
            return returnState;
        }
        
        /// <summary>
        /// Update project flavour or 'Use Global tool chain' flag
        /// </summary>
        /// <param name="projectNode">Project node object</param>
        private static void MigrateProjectSpecificToolchain(AvrProjectNode projectNode)
        {
            // Null means the Language property is missing, and that case is reported as 21500.
            string language = projectNode.GetProjectProperty(ProjectPropertyNames.Language, true);

            if (language != null)
            {
                bool useGlobalToolchain;
                // A missing or non-boolean value parses as false, which lets the project's own
                // toolchain folder, not the global one, decide the flavour below.
                bool.TryParse(projectNode.GetProjectProperty(ProjectPropertyNames.UseGlobalToolchain), out useGlobalToolchain);
                string toolchainName = projectNode.GetProjectProperty(ProjectPropertyNames.ToolchainName);
                // Starts empty and becomes the name of the manager's default package if one
                // exists. It is replaced only when a custom path maps to a package.
                string toolchainFlavour = String.Empty;

                // Let the toolchain reporter selects the default version for the toolchain
                if(ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName).DefaultPackage != null)
                {
                    toolchainFlavour = ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName).DefaultPackage.Name;
                }

                bool isCompiler = !language.Equals("ASSEMBLY", StringComparison.OrdinalIgnoreCase);
                string defaultToolchainPath = string.Empty;
                // Where a 5.0 installation kept its compiler or assembler. If the install
                // directory could not be read, it is empty and the result is just the relative
                // folder name.
                if (isCompiler)
                {
                    defaultToolchainPath =
                        Path.Combine(GetInstallDir5Dot0(), "AVR ToolChain\\bin");
                }
                else
                {
                    defaultToolchainPath =
                        Path.Combine(GetInstallDir5Dot0(), "AVRAssembler");
                }

                string globalToolchainPath = projectNode.GetProjectProperty(ProjectPropertyNames.GlobalToolchainPath);
                string toolchainDirPath = projectNode.GetProjectProperty(ProjectPropertyNames.ToolchainDirPath);
                string makeDirPath = projectNode.GetProjectProperty(ProjectPropertyNames.MakeDirPath);

                if (!string.IsNullOrEmpty(globalToolchainPath))
                {
                    // Trailing separators are trimmed so a path ending in a separator compares
                    // equal to the default path. A path equal to the default, or a default folder
                    // that does not exist, keeps the default flavour.
                    globalToolchainPath = globalToolchainPath.TrimEnd(Path.DirectorySeparatorChar).TrimEnd(Path.AltDirectorySeparatorChar);
                    if (!globalToolchainPath.Equals(defaultToolchainPath, StringComparison.OrdinalIgnoreCase) && Directory.Exists(defaultToolchainPath))
                    {
                        // This call runs before the flag is checked, so a path without a matching
                        // package is registered even when this flavour is not chosen.
                        string flavourName = GetAppropriateFlavourName(toolchainName, globalToolchainPath, string.Empty, isCompiler);
                        if (useGlobalToolchain && !string.IsNullOrEmpty(flavourName))
                        {
                            toolchainFlavour = flavourName;
                        }
                    }
                }
                
                if (!string.IsNullOrEmpty(toolchainDirPath))
                {
                    // Mirrors the global path case for the project's own toolchain folder. It also
                    // passes the make folder and takes effect only when the global toolchain is
                    // not in use.
                    toolchainDirPath = toolchainDirPath.TrimEnd(Path.DirectorySeparatorChar).TrimEnd(Path.AltDirectorySeparatorChar);
                    if (!toolchainDirPath.Equals(defaultToolchainPath, StringComparison.OrdinalIgnoreCase) && Directory.Exists(defaultToolchainPath))
                    {
                        string flavourName = GetAppropriateFlavourName(toolchainName, toolchainDirPath, makeDirPath, isCompiler);
                        if (!useGlobalToolchain && !string.IsNullOrEmpty(flavourName))
                        {
                            toolchainFlavour = flavourName;
                        }
                    }
                }

                // Written whenever a language was found, as an empty string if there is no default
                // package and no custom path matched.
                projectNode.SetProjectProperty("ToolchainFlavour", toolchainFlavour);
            }
            else
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(
                                                                  21500,
                                                                  StatusSeverity.Error,
                                                                  "Language not found in the project"));
            }
            
        }

        /// <summary>
        /// Returns the install folder that a 5.0 installation recorded under the current user's
        /// registry hive. Any exception, such as a missing key or value, yields an empty string.
        /// </summary>
        private static string GetInstallDir5Dot0()
        {
            string installDir = String.Empty;
            using (RegistryKey regHkcu = Registry.CurrentUser)
            {
                try
                {
                    using (RegistryKey newKey = regHkcu.OpenSubKey(@"SOFTWARE\Teltarex\AvrStudio\5.0_Config"))
                    {
                        installDir = newKey.GetValue(RegEntryInstallDir).ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
            return installDir;
        }


        /// <summary>
        /// Provides way to get the names of the toolchain packages that are getting imported. This actually imports the file if its is not already registered
        /// </summary>
        /// <param name="toolchainName">Name of the toolchain</param>
        /// <param name="toolchainPath">Path of the toolchain where its files are located</param>
        /// <param name="isCompiler">Flag which says the toolchain is compiler or assembler</param>
        /// <returns>Returns the flavour name</returns>
        private static string GetAppropriateFlavourName(string toolchainName, string toolchainPath, string makePath, bool isCompiler)
        {
            string flavourName;

            IToolchainPackagesManager toolchainManager = ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName);
            // Matching compares the package base path to the given path exactly, so only the same
            // spelling finds an existing package.
            IEnumerable<ToolchainPackage> packages = toolchainManager.GetInstalledPackages().Where(package => (Object.Equals(package.BasePath, toolchainPath)));

            if (packages.Any())
            {
                flavourName = packages.First().Name;
            }
            else
            {
                // The given pack was not installed. So we create a new logic and call Add toolchain pack
                flavourName = Path.GetFileNameWithoutExtension(Path.GetFileName(Path.GetTempFileName()));
                // For an unknown path, a unique name is generated from a temporary file name and
                // prefixed with Toolchain_ or Assembler_. It is then added as a new package so
                // later lookups find it.
                flavourName = isCompiler ? "Toolchain_" + flavourName : "Assembler_" + flavourName;
                toolchainManager.Add(new ToolchainPackage(flavourName, toolchainPath, false));
            }

            return (flavourName);
        }

        #endregion

        #region [ Properties ]

        /// <summary>
        /// NewVersion is the value that Upgrade writes as the project version once all steps are
        /// done.
        /// </summary>
        public AvrProjectVersion OldVersion { get { return AvrProjectUpgraderFactory.Avr5Dot0ReleaseProjectVersion; }}

        public AvrProjectVersion NewVersion { get { return AvrProjectUpgraderFactory.Avr5Dot1ReleaseProjectVersion; } }
        #endregion
    }
}
