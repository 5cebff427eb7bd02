namespace ProjectImporter.Core.Framework
{
    using ObvaFen.Extensibility.Toolchain;
    using ObvaFen.Services;
    using ObvaFen.Services.Pack;
    using ObvaFen.Utilities;
    using Teltarex.VsIde.AvrStudio.Project.Management;
    using Microsoft.VisualStudio.Project;
    using Microsoft.VisualStudio.Shell;
    using ProjectImport.Core.Framework;
    using ProjectImporter.Core.Logging;
    using ProjectImporter.Core.ProjectConfig;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// <see cref="AVRConversionTarget"/> implements methods that depends upon AvrStudio5 specific implementation of project conversion
    /// </summary>
    public abstract class AVRConversionTarget : IAsProjectConversionTarget
    {
        /// <summary>
        /// ObvaFen project
        /// </summary>
        protected AvrProject Project;

        /// <summary>
        /// Contains the details of the given conversion
        /// </summary>
        public ConversionSettings ConversionSettings { get; private set; }

        /// <summary>
        /// AVR Studio Solution object in which project should be created
        /// </summary>
        protected readonly IAVRSolution solution;

        /// <summary>
        /// Logger for summary report
        /// </summary>
        public ImportSummaryLogger Logger { get; private set; }

        /// <summary>
        /// AVR Studio Product Name
        /// </summary>
        internal const string ProductName = "ObvaFen 7.0";

        /// <summary>
        /// Initializes the object of <see cref="AVRConversionTarget"/> using <see cref="IAVRSolution"/>
        /// and <see cref="ConversionSettings"/>.
        /// </summary>
        /// <param name="solution">The solution object.</param>
        /// <param name="conversionSettings">An instance of <see cref="ConversionSettings"/> which contains the conversion
        /// parameters that are input from the end user.</param>
        /// <param name="logger">Event source to capture and log events.</param>
        protected AVRConversionTarget(IAVRSolution solution, ConversionSettings conversionSettings, ImportSummaryLogger logger)
        {
            // The solution and logger are stored as given; no null checks are made here, so a null
            // solution only fails later when a project node or save is requested.
            this.solution = solution;
            this.ConversionSettings = conversionSettings;
            Logger = logger;
        }

        /// <summary>
        /// Updates Project Name, device with data read from Avr4 Project.
        /// </summary>
        public virtual void UpdateGeneralSettings(AVRStudio5GeneralSettings settings)
        {
            // Project must already have been set by CreateProject; every setter below dereferences
            // it.
            AvrProject project = this.Project;
            project.Name = settings.ProjectName;
            // The name is written both to the object and as the Name property so the saved project
            // file carries it too.
            project.SetPropertyValue("Name", settings.ProjectName);
            project.SetDeviceName(settings.DeviceName);
            project.SetToolName(settings.ToolName);
            project.SetOutputFileName(settings.OutputFile);
            /*
             *  Setting device series to "none" prevents trying to locate and
             *  load device series XML (this process is significantly slower).
             *  A side effect is that the devices component folder isn't 
             *  installed or copied (this could potentially lead to build
             *  errors).
             */
            project.SetDeviceSeries("none");
            project.SetLanguage(settings.Language);
            // The extension is chosen from the language before the toolchain, so a C++ source
            // project ends in .cppproj.
            SetAppropriateProjectExtension(settings, project);
            SetToolchainName(settings);
        }

        private void SetToolchainName(AVRStudio5GeneralSettings settings)
        {
            // The toolchain depends on both device and language, so this must run after both are
            // set above.
            string toolchainName = ToolchainSelector.GetToolchain(settings.DeviceName, settings.Language);
            Project.SetPropertyValue("ToolchainName", toolchainName);
        }

        /// <summary>
        /// Updates project source tree
        /// </summary>
        public virtual void UpdateFileInformation(AVRStudio5FileInformation info)
        {
            AvrProject project = this.Project;
            SourceTree sourceTree = info.SourceTree;

            // Source tree paths are rewritten relative to the source project folder before being
            // attached to the new project.
            var visitor = new SourceTreeNodePathTransformer(this.ConversionSettings.SourceProjectPath, sourceTree);
            SourceTree result = visitor.GetTransformedTree();
            project.SetSourceTree(result);
        }

        /// <summary>
        /// Copies files from source location to project directory.
        /// </summary>
        public virtual void CopyFiles(AVRStudio5FileInformation info)
        {
            // Create the project folder first 
            PackageUtilities.EnsureOutputPath(this.ConversionSettings.AvrStudioSolutionPath);
            // The solution folder is created before the project folder, which normally sits
            // beneath it; files are copied only after both exist.
            PackageUtilities.EnsureOutputPath(this.ConversionSettings.ProjectPath);

            var visitor = new FileCopyVisitor(this.ConversionSettings.SourceProjectPath, this.ConversionSettings.ProjectPath);
            info.SourceTree.Accept(visitor);
        }

        /// <summary>
        /// Saves the project into the solution.
        /// </summary>
        public virtual void AddProjectToSolution()
        {
            // Saving needs a created project, so this throws if CreateProject has not run.
            if (this.Project != null)
            {
                this.SaveSolution();
                return;
            }

            throw new InvalidOperationException("The project object is null.");
        }

        /// <summary>
        /// Addes configurations
        /// </summary>
        public virtual void UpdateConfigurationsInNewProject(AVRStudio5GeneralSettings settings)
        {
            IEnumerable<string> configurationsToAdd, configurationsToRemove;

            // The new project starts with Debug and Release, so only the difference against the
            // source names is applied.
            CalculateConfigurationNamesToAddAndRemove(settings.ConfigurationNames, out configurationsToAdd, out configurationsToRemove);

            foreach (var name in configurationsToAdd)
            {
                // Additions run before removals so the project never drops to zero configurations
                // while names are swapped.
                this.AddConfiguration(name);
            }

            foreach (var name in configurationsToRemove)
            {
                this.RemoveConfiguration(name);
            }
        }

        /// <summary>
        /// Calculates the configuration names to add and remove.
        /// </summary>
        /// <param name="configNames">Initial set of configurations in the project.</param>
        /// <param name="configNamesToAdd">The names of configurations to be added.</param>
        /// <param name="configNamesToRemove">The names of configurations to be removed.</param>
        public static void CalculateConfigurationNamesToAddAndRemove(IEnumerable<string> configNames, out IEnumerable<string> configNamesToAdd, out IEnumerable<string> configNamesToRemove)
        {
            // Example: source {"Debug", "Test"} gives add {"Test"} and remove {"Release"}; source
            // {"debug", "release"} gives nothing to add or remove, since comparison ignores case.
            var cfgToAdd = new List<string>();
            var cfgToRemove = new List<string>();

            string[] defaultConfigurations = new string[] { "Debug", "Release" };

            // Add configurations other than Debug and Release
            foreach (string item in configNames.Except(defaultConfigurations, StringComparer.InvariantCultureIgnoreCase))
            {
                cfgToAdd.Add(item);
            }

            // Remove the configurations Debug and Release (if not available in source project and exists in the converted project)
            var commonCfgs = defaultConfigurations.Intersect(configNames, StringComparer.InvariantCultureIgnoreCase);
            // Only the defaults missing from the source are removed; extra source configurations
            // are never removed.
            foreach (string item in defaultConfigurations.Except(commonCfgs, StringComparer.InvariantCultureIgnoreCase))
            {
                cfgToRemove.Add(item);
            }

            configNamesToAdd = cfgToAdd;
            configNamesToRemove = cfgToRemove;
        }

        /// <summary>
        /// Configures the toolchain options
        /// </summary>
        /// <param name="name">Name of the configuration.</param>
        /// <param name="settings">Settings for what to update.</param>
        /// <seealso cref="AVRConversionTarget.UpdateConfigurationsInNewProject(AVRStudio5GeneralSettings)"/>
        public virtual void UpdateToolChainSettings(string name, AVRStudio5ToolchainOptions settings)
        {
            // A configuration that does not exist in the new project is silently skipped.
            AvrProjectConfigProperties config = GetNewProjectConfigurationByName(name);
            if (config != null)
            {
                // Null option blocks leave the defaults of the new configuration unchanged.
                if (settings.ToolchainOptions != null)
                {
                    config.ToolchainOptions = settings.ToolchainOptions;
                }

                if (settings.AssemblerOptions != null)
                {
                    config.AssemblerToolchainOptions = settings.AssemblerOptions;
                }
            }
        }

        /// <summary>
        /// Updates the specific file level settings.
        /// </summary>
        /// <param name="name">Name of the configuration.</param>
        /// <param name="settings">Settings for what to update.</param>
        public virtual void UpdateFileLevelSettings(string name, AVRStudio5FileLevelSettings settings)
        {
            // A file that cannot be found in the project tree is skipped without error by
            // SetFileNodeProperties.
            foreach (var fileOpt in settings.fileOptions)
            {
                SetFileNodeProperties(name, fileOpt.FileName, fileOpt.CompilerOption);
            }
        }

        public virtual void UpdateExternalMakeFileSettings(string name, AVRStudio5ExternalMakeFileSettings settings)
        {
            // Missing configurations are skipped, matching UpdateToolChainSettings.
            var config = GetNewProjectConfigurationByName(name);
            if (config != null)
            {
                config.UsesExternalMakeFile = settings.IsExternalMakeFilePathEnabled;
                config.ExternalMakeFilePath = settings.ExteralMakeFilePath;
                // These target names are hard coded (as of now, there is no other option) since ATSDK Project Management does not provide any option to read the respective targets dynamically.
                // This will set the respective targets always to "all" and "clean".
                config.BuildTarget = "all";
                config.CleanTarget = "clean";
            }
        }

        public virtual void ActionsAfterConfigurationDependentActivities(AVRStudio5ProjectProperties avrStudio5ProjectProperties)
        {
            // The active configuration must be one the project now has, so this runs after
            // configurations are added and removed.
            this.SetDefaultConfiguration(avrStudio5ProjectProperties);

            // Saving touches IDE objects, so it is marshalled to the UI thread.
            SafeInvoke(() =>
            {
                solution.SaveIfDirty();
            });
        }

        private void SaveSolution()
        {
            var projectPath = this.ConversionSettings.ProjectPath;
            var projectName = this.ConversionSettings.ProjectName;

            SafeInvoke(() =>
            {
                solution.SaveProject(this.Project, projectPath, projectName);
            });
        }

        /// <summary>
        /// Runs the action synchronously on the WPF dispatcher thread and rethrows any failure on
        /// the caller's thread, so workflow code can catch it normally.
        /// </summary>
        private void SafeInvoke(Action action)
        {
            Exception exception = null;

            // Application.Current must exist; Invoke blocks until the action finishes.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }));

            if (exception != null)
            {
                // Rethrowing the captured object resets its stack trace to this point.
                throw exception;
            }
        }

        /// <summary>
        /// This function returns the project configuration properties for the specified configuration name, if the configuration exists.
        /// </summary>
        /// <param name="configName">The name of the configuration to look up.</param>
        /// <returns>The configuration properties object, or null if no such configuration is found.</returns>
        protected AvrProjectConfigProperties GetNewProjectConfigurationByName(string configName)
        {
            var projNode = GetProjectNode();
            // Returns null when the configuration is absent; callers must check.
            var projConfig = projNode.ConfigProvider.GetConfig(configName);
            AvrProjectConfigProperties newProjConfig = null;

            if (projConfig != null)
            {
                newProjConfig = projConfig.Properties;
            }

            return newProjConfig;
        }

        /// <summary>
        /// AvrProjectNode object created for the source project
        /// </summary>
        /// <returns></returns>
        protected AvrProjectNode GetProjectNode()
        {
            return solution.GetProjectNode(Project);
        }

        private void SetDeviceName(string deviceName) {
            GetProjectNode().PlatformSettings.DeviceName = deviceName;
        }

        private void SetDefaultConfiguration(AVRStudio5ProjectProperties avrStudio5ProjectProperties)
        {
            var defaultConfigName = avrStudio5ProjectProperties.GeneralSettings.ActiveConfigName;

            // A source project with no active configuration aborts conversion here.
            if (string.IsNullOrEmpty(defaultConfigName))
            {
                throw new InvalidOperationException("The default config object is found null while reading from AVR Studio 4 project");
            }

            solution.ActivateConfiguration(defaultConfigName);
        }

        private void SetFileNodeProperties(string configName, string fileName, string compilerOption)
        {
            // Find the node with the given file name. Navigate the hierarchy under the project node (which is the root) and look for a matching file.
            AvrProjectNode projNode = this.GetProjectNode();
            var projPath = this.ConversionSettings.ProjectPath;

            // Convert absolute path (if present) to relative
            // Relative path availability is mandatory for discovering the project node
            if (Path.IsPathRooted(fileName))
            {
                fileName = PackageUtilities.MakeRelative(projPath, fileName);
            }

            if (projNode != null)
            {
                // Only the top-level children are scanned here; folders are searched recursively
                // through SearchFileNode.
                HierarchyNode currentNode = projNode.FirstChild;

                while (currentNode != null)
                {
                    AvrFileNode fileNode = null;
                    // Nodes are matched by runtime type name, so subclasses with other names are
                    // not recognised as folders or files.
                    if (currentNode.GetType().Name.Equals("AvrGccFolderNode", StringComparison.OrdinalIgnoreCase))
                    {
                        AvrFileNode avrFileNode = SearchFileNode((AvrFolderNode)currentNode, fileName);
                        if (avrFileNode != null)
                        {
                            currentNode = avrFileNode;
                        }
                        else
                        {
                            // A folder without a match is skipped and scanning continues with its
                            // sibling.
                            currentNode = currentNode.NextSibling;
                            continue;
                        }
                    }
                    else if (currentNode.GetType().Name.Equals("AvrGccFileNode", StringComparison.OrdinalIgnoreCase))
                    {
                        currentNode = (AvrFileNode)currentNode;
                    }
                    else
                    {
                        currentNode = currentNode.NextSibling;
                        continue;
                    }

                    fileNode = (AvrFileNode)currentNode;

                    // Slashes are normalised on both sides; the comparison itself is
                    // case-sensitive.
                    if (fileNode.EvaluatedInclude.Replace("\\", "/").Equals(fileName.Replace("\\", "/")))
                    {
                        // Example: configName "Debug" gives the condition '$(Configuration)' ==
                        // 'Debug', so the option applies to that configuration only.
                        var configurationCondition = string.Format(CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", configName).Trim();
                        fileNode.AddMetadata("CustomCompilationSetting", compilerOption).Condition = configurationCondition;
                        // Only the first matching file receives the setting.
                        break;
                    }

                    currentNode = currentNode.NextSibling;
                }
            }
        }

        /// <summary>
        /// Depth-first search through nested folders; returns the first match or null.
        /// </summary>
        private AvrFileNode SearchFileNode(AvrFolderNode avrFolderNode, string fileName)
        {
            AvrFileNode result = null;
            var childNode = avrFolderNode.FirstChild;

            while (childNode != null)
            {
                if (childNode.GetType().Name.Equals("AvrGccFolderNode", StringComparison.OrdinalIgnoreCase))
                {
                    result = this.SearchFileNode((AvrFolderNode)childNode, fileName);

                    if (result != null)
                    {
                        break;
                    }
                }
                else if (childNode.GetType().Name.Equals("AvrGccFileNode", StringComparison.OrdinalIgnoreCase))
                {
                    var fileNode = (AvrFileNode)childNode;
                    if (fileNode.EvaluatedInclude.Replace("\\", "/").Equals(fileName.Replace("\\", "/")))
                    {
                        result = fileNode;
                        break;
                    }
                }

                childNode = childNode.NextSibling;
            }

            return result;
        }

        private void AddConfiguration(string configName)
        {
            // Empty names are rejected before they reach the solution.
            if (string.IsNullOrEmpty(configName))
            {
                throw new ArgumentException("configName");
            }

            // Adding a configuration based on Debug config settings. No override options from the source project will be taken into consideration while adding the configuration.
            solution.AddConfiguration(Project, configName);
        }

        private void RemoveConfiguration(string configName)
        {
            if (string.IsNullOrEmpty(configName))
            {
                throw new ArgumentException("configName");
            }

            solution.RemoveConfiguration(Project, configName);
        }

        private static void SetAppropriateProjectExtension(AVRStudio5GeneralSettings settings, AvrProject createdProject)
        {
            // Change the project extension if required.
            if (settings.Language.Equals(Language.C.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                createdProject.Extension = ".cproj";
            }
            else if (settings.Language.Equals(Language.CPP.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                createdProject.Extension = ".cppproj";
            }
        }

        public virtual void UpdateMemorySettings(string name ,AVRStudio5MemorySettings settings)
        {
        }

        public virtual void UpdateBuildDependencies(AVRStudio5BuildDependencySettings settings)
        {
            solution.PrepareBuildDependency(Project.ID, settings.BuildDependencies);
        }

        public virtual void UpdateProjectLevelToolchainSettings(AvrStudio5ProjectLevelToolchainSettings settings)
        {
        }

        public virtual IToolchain GetCurrentToolchain(AvrProjectNode project)
        {
            var toolchainPackageName = project.GetProjectProperty("ToolchainName");

            IToolchainService toolchainService = ATServiceProvider.ToolchainService;
            if (toolchainService != null)
            {
                var flavourName = project.GetProjectProperty("ToolchainFlavour");
                // An empty flavour throws, even though the message names the package.
                if (!string.IsNullOrEmpty(flavourName))
                {
                    return toolchainService.GetToolchain(toolchainPackageName, flavourName);
                }
                else
                {
                    throw new NullReferenceException("The toolchain package name in the project is null or empty.");
                }
            }
            else
            {
                // Raised when no toolchain service is available at all.
                throw new InvalidOperationException(string.Format("Failed to find the toolchain extension with the name {0}. Please check if the required toolchain is installed properly.", toolchainPackageName));
            }
        }

        /// <summary>
        /// Converts the AVR Legacy project into AVR Studio 5 Project
        /// </summary>
        public abstract void CreateProject();
        
        /// <summary>
        /// Adds the component.
        /// </summary>
        public virtual void AddComponent()
        {
            AvrProjectNode projectNode = solution.GetProjectNode(Project);
            // Components are added for the device currently stored in the project, so the device
            // must be set first.
            string deviceName = projectNode.GetProjectProperty("avrdevice");
            ComponentAttributeInfo attributeInfo = projectNode.ConstructComponentAttributeInfo(deviceName);
            ATServiceProvider.PackService.GetProjectComponentManager(projectNode).AddDeviceComponents(attributeInfo, new ComponentActionSetting());
        }

        public virtual void UpdateBuildEventSettings(string configName, AvrStudio5BuildEventsSettings settings)
        {
            AvrProjectConfigProperties projectConfiguration = GetNewProjectConfigurationByName(configName);
            string preEventBuildCommand = settings.PreBuildEventCommand;
            // Empty commands leave existing build events in place; a missing configuration makes
            // projectConfiguration null and throws.
            if (!string.IsNullOrEmpty(preEventBuildCommand))
            {
                projectConfiguration.PreBuildEventCommand = string.Copy(preEventBuildCommand);
            }

            string postEventBuildCommand = settings.PostBuildEventCommand;
            if (!string.IsNullOrEmpty(postEventBuildCommand))
            {
                projectConfiguration.PostBuildEventCommand = string.Copy(postEventBuildCommand);
            }
        }
    }
}
