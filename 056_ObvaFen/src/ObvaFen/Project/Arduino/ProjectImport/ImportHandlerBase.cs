/*
 * Base of the core and sketch import handlers, holding the project handle, wizard context and
 * flavour they share. Its RunTasks writes the flavour's symbol defines and options into every
 * configuration of the project, and subclasses call it before their own steps.
 */
using System.Collections.Generic;

namespace ObvaFen.Project.Arduino.ProjectImport
{
    class ImportHandlerBase
    {
        protected readonly Services.IProjectHandle projectHandle;
        protected readonly IArduinoWizardContext wizardContext;
        protected readonly ArduinoProjectFlavour projectFlavour;

        public ImportHandlerBase(Services.IProjectHandle projectHandle, IArduinoWizardContext wizardContext, ArduinoProjectFlavour projectFlavour)
        {
            this.projectHandle = projectHandle;
            this.wizardContext = wizardContext;
            this.projectFlavour = projectFlavour;
        }

        public virtual void RunTasks()
        {
            PrepareProjectConfigurations();
        }

        void PrepareProjectConfigurations()
        {
            var symbols = projectFlavour.Symbols;
            foreach (var configName in projectHandle.GetConfigNames())
            {
                PrepareConfig(configName, symbols);
            }
        }

        void PrepareConfig(string configName, IEnumerable<string> symbols)
        {
            var options = ProjectImportHelper.GetToolchainOptions(projectHandle, configName);

            options = ProjectImportHelper.SetSymbolDefines(options, symbols);
            // The flavour receives the options by reference and may replace the object. A null
            // after this call means nothing is committed for that configuration.
            projectFlavour.SetOptions(ref options);

            if (options != null)
            {
                ProjectImportHelper.Commit(projectHandle, options, configName);
            }
        }
    }
}
