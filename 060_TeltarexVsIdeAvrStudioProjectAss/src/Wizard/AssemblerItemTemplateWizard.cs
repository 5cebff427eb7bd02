/*
 * Item template wizard for assembler files that fills the template replacement dictionary with
 * general information and sends usage metrics when the wizard finishes. RunStarted reports a
 * cancellation through the status service and rethrows it. Any other failure becomes an
 * interactive error report followed by a WizardCancelledException, which cancels the wizard.
 * ProjectFinishedGenerating stores the project that RunFinished later uses for the metric.
 */
using System;
using System.Collections.Generic;
using Teltarex.AVRStudio.Branding.UsageExperiencePackage;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
using EnvDTE;
using Microsoft.VisualStudio.TemplateWizard;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler.Wizard
{
    public class AssemblerItemTemplateWizard : IWizard
    {
        private EnvDTE.Project _project;

        public AssemblerItemTemplateWizard()
        {
        }

        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary,
            WizardRunKind runKind, object[] customParams)
        {
            try
            {
                AddGeneralInfoToReplacementDictionary(replacementsDictionary);
            }
            catch (WizardCancelledException ex)
            {
                ATServiceProvider.StatusService.ReportInformation(ex.Message);
                // Rethrowing with throw keeps the original exception and stack so the template
                // engine still sees the cancellation.
                throw;
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("An error occured in the AVR Assembler Item Template Wizard. The wizard execution will be cancelled. {0}", ex.Message);
                // The status carries code 11000 and the caught exception's inner exception, not
                // the caught exception itself; its message text is only in errorMessage.
                Status status = new Status(11000, StatusSeverity.Error, errorMessage, ex.InnerException) { InteractiveMessageTitle = "Add AVR Assembler Item Template" };
                ATServiceProvider.StatusService.ReportStatusInteractive(status);

                throw new WizardCancelledException(errorMessage);
            }
        }

        public void ProjectFinishedGenerating(EnvDTE.Project project)
        {
            _project = project;
        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {

        }

        public bool ShouldAddProjectItem(string filePath)
        {
            // Every file in the template is added.
            return true;
        }

        public void BeforeOpeningFile(ProjectItem projectItem)
        {
        }

        public void RunFinished()
        {
            // For the metrics service
            OAProjectEx oaproj = _project as OAProjectEx;
            // A metric is sent only when ProjectFinishedGenerating supplied an OAProjectEx;
            // otherwise RunFinished does nothing.
            if (oaproj != null)
            {
                IMetricService metricservice = ATServiceProvider.GetService<SMetricService, IMetricService>();
                MetricHelpers.SendMetricAsync(oaproj, metricservice);
            }
        }

        static void AddGeneralInfoToReplacementDictionary(IDictionary<string, string> replacementsDictionary)
        {
            TempateParameterReplacementManager.AddGeneralInfo(replacementsDictionary);
        }
    }
}
