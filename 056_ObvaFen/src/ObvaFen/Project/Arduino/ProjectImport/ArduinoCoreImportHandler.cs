/*
 * Configures the core project of an Arduino import. After the shared symbol and option setup, it
 * names the output library and copies every flavour file except linker scripts. It calls
 * ArduinoHacks.FixARMitoa for SAM boards, drops one file whose path contains library.cpp, and
 * removes DFP include paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObvaFen.Project.Arduino.ProjectImport
{
    class ArduinoCoreImportHandler : ImportHandlerBase
    {
        public ArduinoCoreImportHandler(Services.IProjectHandle projectHandle, IArduinoWizardContext wizardContext, ArduinoProjectFlavour projectFlavour) 
            : base(projectHandle, wizardContext, projectFlavour)
        {
        }

        public override void RunTasks()
        {
            // Runs first so that symbol defines and flavour options are committed for every
            // configuration before any files are added.
            base.RunTasks();
            // A library is named lib<name>, by which the sketch's linker finds it.
            projectHandle.SetProperty("OutputFileName", "lib" + projectHandle.Name);
            ArduinoSourceFilesManager.Copy(projectHandle, GetApplicableFiles());

            if (wizardContext.SelectedBoard.SAM)
            {
                ArduinoHacks.FixARMitoa(projectHandle);
            }

            RemoveLibraryCPP();

            ArduinoComponentManager.RemoveDFPIncludePaths(wizardContext, projectHandle);
        }

        private IEnumerable<ArduinoFileCopyInfo> GetApplicableFiles()
        {
            var allFiles = projectFlavour.GetCopyableFilesInfo().Where(file => file.Type != ArduinoFileType.LinkerScript);

            return allFiles;
        }

        void RemoveLibraryCPP()
        {
            // Matches by substring, so any path containing library.cpp qualifies, but only the
            // first match is removed.
            var items = projectHandle.GetAllFiles().Where(fileName => fileName.Contains("library.cpp"));
            if(items.Any())
            {
                projectHandle.RemoveFile(items.First());
            }

        }
    }

}
