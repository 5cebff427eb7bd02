namespace Teltarex.VsIde.AvrStudio.Project.Gcc.Wizard
{
    using System;
    using System.Collections.Generic;
    using global::ObvaFen.Services;
    using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
    using EnvDTE;
    using Microsoft.VisualStudio.TemplateWizard;

    /// <summary>
    /// This class performs the functions of a item template wizard.
    /// It replaces the parameters in a project and item templates with actual
    /// values.
    /// </summary>
    public class AvrGccItemTemplateWizard : IWizard
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AvrGccItemTemplateWizard"/> class.
        /// </summary>
        public AvrGccItemTemplateWizard()
        {
        }

        #endregion

        #region IWizard members

        /// <summary>
        /// Performs the wizard actions.
        /// </summary>
        /// <param name="automationObject">The automation object.</param>
        /// <param name="replacementsDictionary">The replacements dictionary.</param>
        /// <param name="runKind">The run kind.</param>
        /// <param name="customParams">The custom params.</param>
        public void RunStarted(
            object automationObject,
            Dictionary<string, string> replacementsDictionary,
            WizardRunKind runKind,
            object[] customParams)
        {
            try
            {
                // The template engine substitutes this dictionary's entries into the item's files.
                // It must be filled here, before any file is generated.
                AddGeneralInfoToReplacementDictionary(replacementsDictionary);
            }
            catch (WizardCancelledException exception)
            {
                // A cancellation is logged only as a warning and rethrown unchanged, so adding the
                // item stops.
                ATServiceProvider.StatusService.ReportStatus(
                    new Status(
                        11000,
                        StatusSeverity.Warning,
                        exception.Message));
                throw;
            }
            catch (Exception exception)
            {
                // Any other failure becomes fatal. It is turned into a WizardCancelledException so
                // the template engine aborts rather than adding a half-filled item.
                string informationString = string.Format(
                    "An error occured in the AVR GCC Item Template Wizard. The wizard execution will be cancelled. {0}",
                    exception.Message);

                Status status = new Status(12000, StatusSeverity.Fatal, informationString, exception.InnerException)
                {
                    InteractiveMessageTitle = "Add AVR GCC Item Template"
                };

                // The interactive report comes before the throw, so the user sees the reason
                // before the wizard is cancelled.
                ATServiceProvider.StatusService.ReportStatusInteractive(status);
                throw new WizardCancelledException(informationString);
            }
        }

        /// <summary>
        /// Projects the finished generating.
        /// </summary>
        /// <param name="project">The project.</param>
        public void ProjectFinishedGenerating(Project project)
        {
        }

        /// <summary>
        /// Projects the item finished generating.
        /// </summary>
        /// <param name="projectItem">The project item.</param>
        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
        }

        /// <summary>
        /// Determines whether [should add project item] [the specified file path].
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>
        ///   <c>true</c> if [should add project item] [the specified file path]; otherwise, <c>false</c>.
        /// </returns>
        public bool ShouldAddProjectItem(string filePath)
        {
            // Every file in the item template is added.
            return true;
        }

        /// <summary>
        /// Befores the opening file.
        /// </summary>
        /// <param name="projectItem">The project item.</param>
        public void BeforeOpeningFile(ProjectItem projectItem)
        {
        }

        /// <summary>
        /// Runs the finished.
        /// </summary>
        public void RunFinished()
        {
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Adds the general info to replacement dictionary.
        /// </summary>
        /// <param name="replacementsDictionary">The replacements dictionary.</param>
        private static void AddGeneralInfoToReplacementDictionary(IDictionary<string, string> replacementsDictionary)
        {
            // Both calls write into the same replacements dictionary. General info is added before
            // the header info for item templates.
            TempateParameterReplacementManager.AddGeneralInfo(replacementsDictionary);
            TempateParameterReplacementManager.AddHeaderInfoItemTemplate(replacementsDictionary);
        }
        #endregion
    } // End of class
}
