using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ObvaFen.Project.Arduino.ProjectImport;

namespace ObvaFen.Project.Arduino.ProjectImport
{
    /// <summary>
    /// Configures the sketch project. It copies only the linker-script files, adds the sketch as a C++
    /// source, adds include paths to the core headers and the core library to the linker, and adds
    /// the linker file command when the flavour asks for it.
    /// </summary>
    class ArduinoSketchImportHandler : ImportHandlerBase
    {
        public ArduinoSketchImportHandler(Services.IProjectHandle handle, IArduinoWizardContext wizardContext, ArduinoProjectFlavour projectFlavour) : base(handle, wizardContext, projectFlavour)
        {
        }

        public override void RunTasks()
        {
            base.RunTasks();

            ArduinoSourceFilesManager.Copy(projectHandle, GetApplicableFiles());
            AddSketch();

            SetupIncludePaths();
            SetupCoreLibrary();
            if (projectFlavour.CustomLinkerFileCommand)
            {
                SetupLinkerScriptFile();
            }

            ArduinoComponentManager.ManageComponents(wizardContext, projectHandle);

        }

        private void SetupLinkerScriptFile()
        {
            foreach (var configName in projectHandle.GetConfigNames())
            {
                var options = ProjectImportHelper.GetToolchainOptions(projectHandle, configName);
                if (options == null)
                {
                    continue;
                }

                // The flavour's linker file argument goes in front of the existing miscellaneous
                // settings, separated by a space. Each run adds it again.
                var miscellaneousSettings = string.Join(" ", new[] {
                    projectFlavour.LinkerFile(),
                    options.Linker.MiscellaneousSettings
                });

                options.Linker.MiscellaneousSettings = miscellaneousSettings;

                if (options != null)
                {
                    ProjectImportHelper.Commit(projectHandle, options, configName);
                }
            }
        }

        /// <summary>
        /// As Arduino builds a sketch: its text compiled as C++ after an include of Arduino.h, here
        /// as a source of the project named after the sketch.
        /// </summary>
        private void AddSketch()
        {
            var source = Path.Combine(projectHandle.ProjectFolder, Path.GetFileNameWithoutExtension(wizardContext.FullPathToSketch) + ".cpp");
            File.WriteAllText(source, "#include <Arduino.h>\n" + File.ReadAllText(wizardContext.FullPathToSketch));
            projectHandle.AddFile(source, string.Empty, false, null, null, true);
        }

        /// <summary>
        /// The linker takes the core project's library from that project's output folder of the same
        /// configuration.
        /// </summary>
        private void SetupCoreLibrary()
        {
            var core = ArduinoProjectTypeUtils.Core;
            foreach (var configName in projectHandle.GetConfigNames())
            {
                var options = ProjectImportHelper.GetToolchainOptions(projectHandle, configName);
                options.Linker.Libraries.Add(core.GetProperty("OutputFileName"));
                options.Linker.LibrarySearchPaths.Add(Path.Combine(Cananicalize(core.ProjectFolder), configName));
                ProjectImportHelper.Commit(projectHandle, options, configName);
            }
        }

        private IEnumerable<ArduinoFileCopyInfo> GetApplicableFiles()
        {
            var allFiles = projectFlavour.GetCopyableFilesInfo().Where(file => file.Type == ArduinoFileType.LinkerScript);

            return allFiles;
        }

        void SetupIncludePaths()
        {

            // Only core folders that directly contain a .h file become include paths. The query is
            // deferred, so the disk is scanned each time it is enumerated.
            var coreIncludePaths = CoreProjectFolders().Where(folder => Directory.EnumerateFiles(folder, "*.h", SearchOption.TopDirectoryOnly).Any())
                                                             .Select(folder => Cananicalize(folder));

            foreach (var configName in projectHandle.GetConfigNames())
            {
                var options = ProjectImportHelper.GetToolchainOptions(projectHandle, configName);
                options = ProjectImportHelper.SetIncludePaths(options, coreIncludePaths);
                if (options != null)
                {
                    ProjectImportHelper.Commit(projectHandle, options, configName);
                }
            }
        }

        private static IEnumerable<string> CoreProjectFolders()
        {
            // Walks all subfolders recursively. The core project folder itself is not returned.
            return Directory.EnumerateDirectories(ArduinoProjectTypeUtils.Core.ProjectFolder, "*", SearchOption.AllDirectories);
        }

        private string Cananicalize(string folder)
        {
            // Without a trailing separator, the sketch folder URI resolves relative to its parent,
            // hence the "..". Example: sketch C:\S\Sketch and core folder C:\S\Core\src give
            // Core\src, stored as $(ProjectDir)\..\Core\src.
            var relativePath = Uri.UnescapeDataString(new Uri(Path.Combine(ArduinoProjectTypeUtils.Sketch.ProjectFolder)).MakeRelativeUri(new Uri(folder)).ToString()).Replace('/', Path.DirectorySeparatorChar);
            relativePath = System.IO.Path.Combine("$(ProjectDir)", "..", relativePath);
            return relativePath;
        }
    }
}
