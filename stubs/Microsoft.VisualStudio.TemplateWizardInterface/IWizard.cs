// Stand-in for the shell's template-wizard interface (outside code, not served by any registry):
// the contract a project template's wizard implements, as its implementers call it.
using System;
using System.Collections.Generic;
using EnvDTE;

namespace Microsoft.VisualStudio.TemplateWizard
{
    public enum WizardRunKind
    {
        AsNewItem = 1,
        AsNewProject = 2,
        AsMultiProject = 3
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

    /// <summary>Thrown by a wizard to stop the template from being created.</summary>
    public class WizardCancelledException : Exception
    {
        public WizardCancelledException() { }
        public WizardCancelledException(string message) : base(message) { }
        public WizardCancelledException(string message, Exception innerException) : base(message, innerException) { }
    }
}
