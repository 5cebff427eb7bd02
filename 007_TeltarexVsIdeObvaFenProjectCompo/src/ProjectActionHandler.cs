/*
 * Carries out adding, removing and modifying a component in a project. Each entry point walks the
 * component's files, asks ComponentActionFactory for a handler per file, and lets that handler
 * change project files. The toolchain options the handlers return are collected into dictionaries
 * keyed by category name. Those dictionaries are then applied to the ToolchainSettings property of
 * every project configuration, with removals before additions. Adding also walks dependent
 * components, while removing and modifying touch only the given component.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.ObvaFen.LocalComponentManagement;
using Teltarex.VsIde.ObvaFen.ProjectComponentActions.Actions;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions
{
    internal class ProjectActionHandler : IProjectActionHandler
    {
        private readonly IOManager _ioManager;
        /// <summary>
        /// All four fields are set once in the constructor and shared by every call. The project
        /// handle is the project whose files and settings are changed.
        /// </summary>
        private readonly IProjectHandle _projectHandle;
        private readonly IFileContentHashCalculator _fileContentHashCalculator;
        private readonly IPackRepoManager _repoManager;

        public ProjectActionHandler(IProjectHandle projectHandle, IOManager ioManager, IFileContentHashCalculator fileContentHashCalculator, IPackRepoManager repoManager)
        {
            _projectHandle = projectHandle;
            _ioManager = ioManager;
            _fileContentHashCalculator = fileContentHashCalculator;
            _repoManager = repoManager;
        }

        // adds the selected component files to the project
        public void ExcecuteComponentAdd(ProjectComponent projectComponent, ComponentActionSetting settings)
        {
            // This stays empty on add and exists only because the settings update takes both
            // dictionaries.
            var optionsToRemove = new Dictionary<string, IList<string>>();
            var optionsToAdd = new Dictionary<string, IList<string>>();
            ProcessComponentAddAction(projectComponent, true, settings, ref optionsToAdd);
            // Settings are rewritten only when some handler returned options, so a component made
            // only of source files leaves ToolchainSettings alone.
            if (optionsToAdd.Any())
            {
                UpdateToolchainSettingsForAllConfigs(_projectHandle, optionsToRemove, optionsToAdd);
            }
        }

        // removes the files from project
        public void ExcecuteComponentRemove(ProjectComponent projectComponent, ComponentActionSetting settings)
        {
            var optionsToRemove = new Dictionary<string, IList<string>>();
            // Dependencies are not removed along with the component.
            ProcessComponentRemoveAction(projectComponent, settings, ref optionsToRemove);
            if (optionsToRemove.Any())
            {
                UpdateToolchainSettingsForAllConfigs(_projectHandle, optionsToRemove, new Dictionary<string, IList<string>>());
            }
        }

        // modified the files add/remove
        public void ExcecuteComponentModify(ProjectComponent componentToRemove, ProjectComponent componentToAdd, ComponentActionSetting settings)
        {
            var optionsToRemove = new Dictionary<string, IList<string>>();
            // Removal runs first, so files and options common to both versions are put back by the
            // add step rather than deleted after it, as long as componentToAdd is not already
            // marked present.
            ProcessComponentRemoveAction(componentToRemove, settings, ref optionsToRemove);
            var optionsToAdd = new Dictionary<string, IList<string>>();
            ProcessComponentAddAction(componentToAdd, false, settings, ref optionsToAdd); //do not process dependency while modifying
            // Runs even when both dictionaries are empty, in which case each configuration's
            // settings are simply parsed and written back.
            UpdateToolchainSettingsForAllConfigs(_projectHandle, optionsToRemove, optionsToAdd);

        }

        // checks if the component is from same given repository
        // performs appropriate action and adds project components in the project
        private void ProcessComponentAddAction(ProjectComponent projectComponent, bool includeDependency, ComponentActionSetting settings, ref Dictionary<string, IList<string>> toolchainSettings)
        {
            // A component marked present is skipped together with its dependencies, because the
            // recursion below is never reached for it.
            if (IsComponentAlreadyAddedInTheProject(projectComponent)) return;
            if (projectComponent.Files.Any())
            {
                PerformFileActionsAndReturnToolchainSettings(ComponentAction.Add, projectComponent, settings, ref toolchainSettings);
            }

            if (!includeDependency) return;
            foreach (var dependedComponent in projectComponent.DependentComponents)
            {
                // Dependencies fill the same options dictionary, so their options merge with the
                // parent's.
                ProcessComponentAddAction((ProjectComponent)dependedComponent, includeDependency, settings, ref toolchainSettings);
            }
        }

        private void ProcessComponentRemoveAction(ProjectComponent projectComponent, ComponentActionSetting settings, ref  Dictionary<string, IList<string>> toolchainSettings)
        {
            // Null components and components not marked present are left alone.
            if (!IsComponentAlreadyAddedInTheProject(projectComponent)) return;
            if (projectComponent.Files.Any())
            {
                PerformFileActionsAndReturnToolchainSettings(ComponentAction.Remove, projectComponent, settings, ref toolchainSettings);
            }
        }

        private bool IsComponentAlreadyAddedInTheProject(ProjectComponent projectComponent)
        {
            return projectComponent != null && projectComponent.PresentInProject;
        }

        private void PerformFileActionsAndReturnToolchainSettings(ComponentAction componentAction, ProjectComponent projectComponent, ComponentActionSetting settings, ref Dictionary<string, IList<string>> toolchainSettings)
        {
            // Files go under a folder named CClass_CGroup: CClass Device and CGroup Startup give
            // Device_Startup. The same name is passed to every handler.
            var componentFolder = projectComponent.CClass + "_" + projectComponent.CGroup;
            foreach (var file in projectComponent.Files)
            {
                var handler = ComponentActionFactory.GetComponentAction(file);
                // Files whose category has no handler are skipped entirely, with no options and no
                // file change.
                if (handler != null)
                {
                    // Add rewrites paths against the current default repo, while remove uses the
                    // repo path stored on the component. Removal therefore rebuilds the options
                    // from the location the component itself records.
                    var currentToolchainSettings = componentAction == ComponentAction.Add ? handler.GetToolchainOptions(file, _repoManager.DefaultRepoPath, componentFolder) : handler.GetToolchainOptions(file, projectComponent.DefaultRepoPath, componentFolder);
                    if (currentToolchainSettings.Any())
                    {
                        // Keys are the handler category names, for example include or
                        // linkerScript.
                        if (!toolchainSettings.ContainsKey(handler.Category.ToString()))
                        {
                            toolchainSettings.Add(handler.Category.ToString(), new List<string>(currentToolchainSettings));
                        }
                        else
                        {
                            var list = toolchainSettings[handler.Category.ToString()];
                            // Merging through a set drops duplicates: existing [a, b] plus new [b,
                            // c] gives a, b and c, in no guaranteed order.
                            var newSettings = new HashSet<string>();
                            newSettings.UnionWith(currentToolchainSettings);
                            newSettings.UnionWith(list);
                            toolchainSettings[handler.Category.ToString()] = new List<string>(newSettings);
                        }
                    }
                    // With IgnoreProjectFileAction set, options are still collected, but no
                    // project file is added, copied or removed.
                    if (!settings.IgnoreProjectFileAction)
                    {
                        handler.PerformProjectFileActions(componentAction, settings, _projectHandle, file, _fileContentHashCalculator, componentFolder, _ioManager);
                    }
                }
            }
            // Folder clean-up happens only after all files of the component have been handled, and
            // only when the setting asks for it.
            if (componentAction == ComponentAction.Remove)
            {
                if (settings.DeleteEmptyComponentFolderWhenRemovingComponent)
                {
                    TryDeleteComponentFolder(componentFolder);
                }
            }
        }

        private void TryDeleteComponentFolder(string componentFolder)
        {
            // delete the folder if its empty
            var directory = Path.Combine(_projectHandle.ProjectFolder, componentFolder);
            // A missing folder has nothing to delete, and DirectoryEmpty would throw on it.
            if (!_ioManager.DirectoryExists(directory))
            {
                return;
            }
            if (_ioManager.DirectoryEmpty(directory))
            {
                try
                {
                    // The folder is removed through the project by its project-relative name. Any
                    // failure becomes a warning, so removal of the component still completes.
                    _projectHandle.RemoveFile(componentFolder, true);
                }
                catch (Exception)
                {
                    ATServiceProvider.StatusService.ReportWarning("Failed to delete directory " + directory);
                }
            }
            else
            {
                // A folder that still holds entries is kept and reported.
                ATServiceProvider.StatusService.ReportWarning("Skipped deleting non empty directory " + directory);
            }
        }

        // Updates toolchain settings to all configs
        // This method does not check if options specified for the toolchain is supported by its project
        // It blindly adds away all specified settings. Hence this must be used with caution.
        private void UpdateToolchainSettingsForAllConfigs(IProjectHandle projectHandle,
            Dictionary<string, IList<string>> optionsToRemove,
            Dictionary<string, IList<string>> optionsToAdd)
        {
            var toolchainService = ATServiceProvider.ToolchainService;
            if (toolchainService == null)
            {
                throw new ArgumentException("Unable to get the Toolchain Service");
            }

            // Toolchains are looked up using the default package of the project's toolchain.
            var toolchainPackManager = toolchainService.GetPackagesManager(projectHandle.ToolchainName);
            ICCompilerToolchain cTc = null;
            ICppCompilerToolchain cppTc = null;
            IAssemblerToolchain asmTc = null;
            // Only one of the three toolchains is fetched, chosen by project language. Any other
            // language leaves all three null and triggers the exception below.
            if (projectHandle.Language == Language.C)
            {
                cTc = toolchainService.GetCCompilerToolchain(projectHandle.ToolchainName,toolchainPackManager.DefaultPackage.Name);
            }
            else if (projectHandle.Language == Language.CPP)
            {
                cppTc = toolchainService.GetCppCompilerToolchain(projectHandle.ToolchainName, toolchainPackManager.DefaultPackage.Name);
            }
            else if (projectHandle.Language == Language.ASSEMBLY)
            {
                asmTc = toolchainService.GetAssemblerToolchain(projectHandle.ToolchainName, toolchainPackManager.DefaultPackage.Name);
            }
            if (cTc == null && cppTc == null && asmTc == null)
            {
                throw new ArgumentException("Unable to get the Project Toolchain");
            }

            var configNames = projectHandle.GetConfigNames();

            foreach (var configName in configNames)
            {
                // Each configuration keeps its own serialized ToolchainSettings string, so each
                // one is parsed, changed and written back separately.
                var strSettings = projectHandle.GetProperty("ToolchainSettings", configName);

                if (projectHandle.Language == Language.ASSEMBLY)
                {
                    var options = asmTc.CreateAssemblerToolchainOptions(strSettings, projectHandle.DeviceName);
                    // Removal runs before addition, so options being re-added during a modify are
                    // not removed after they are added.
                    if (optionsToRemove.Any())
                    {
                        options.RemoveOptions(optionsToRemove);
                    }

                    if (optionsToAdd.Any())
                    {
                        options.AddOptions(optionsToAdd);
                    }
                    projectHandle.SetProperty("ToolchainSettings", options.ToString(), configName);
                }
                else
                {
                    // C and C++ share ProjectToolchainOptions. The language picks which toolchain
                    // parses the string, and the project's device name is passed along.
                    ProjectToolchainOptions options = (projectHandle.Language == Language.C) ? cTc.CreateProjectToolchainOptions(strSettings, projectHandle.DeviceName) : cppTc.CreateProjectToolchainOptions(strSettings, projectHandle.DeviceName);

                    if (optionsToRemove.Any())
                    {
                        options.RemoveOptions(optionsToRemove);
                    }

                    if (optionsToAdd.Any())
                    {
                        options.AddOptions(optionsToAdd);
                    }

                    projectHandle.SetProperty("ToolchainSettings", options.ToString(), configName);
                }
            }
        }
    }
}
