// Stand-in for the shell's template wizard contract (outside code, not served by any registry):
// the calls a template makes into its wizard while a project or item is created from it.
using System;
using System.Collections.Generic;
using EnvDTE;

namespace Microsoft.VisualStudio.TemplateWizard
{
    public enum WizardRunKind
    {
    }

    public interface IWizard
    {
        void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams);

        void ProjectFinishedGenerating(Project project);

        void ProjectItemFinishedGenerating(ProjectItem projectItem);

        bool ShouldAddProjectItem(string filePath);

        void BeforeOpeningFile(ProjectItem projectItem);

        void RunFinished();
    }

    // Thrown by a wizard to stop the creation; the shell then removes what was created.
    public class WizardCancelledException : Exception
    {
        public WizardCancelledException(string message) : base(message)
        {
        }
    }
}
