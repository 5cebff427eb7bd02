/*
 * Implements the Visual Studio template wizard that imports an Arduino sketch. RunStarted gathers
 * an ArduinoWizardContext, from a modal dialog when the IDE shows UI or from an automation object
 * when UI is suppressed. On success it builds an ArduinoSolutionCreator, which fills the template
 * replacements, and otherwise it cancels the wizard. ProjectFinishedGenerating hands control to
 * that creator to configure the generated projects. OpenMainFileWhenAddingComponent is switched
 * off when the run starts and back on when generation finishes.
 */
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TemplateWizard;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.AvrStudio.Utils.Windows;
using Teltarex.VsIde.AvrStudio.Project;

namespace ObvaFen.Project.Arduino
{
    public sealed class SketchImportWizard : IWizard
    {
        ArduinoWizardContext wizardContext;
        ArduinoSolutionCreator creator;
        DTE dte;

        /// <summary>
        /// Both the UI check and the automation lookup need the DTE object, so without it the
        /// wizard is cancelled at construction.
        /// </summary>
        public SketchImportWizard()
        {
            dte = ATServiceProvider.GetService<SDTE, DTE>();
            if(dte == null)
            {
                throw new WizardCancelledException("The DTE object is null, which is not expected");
            }
        }

        public void BeforeOpeningFile(ProjectItem projectItem)
        {
        }

        /// <summary>
        /// The project argument goes unused, because the creator finds the core and sketch projects
        /// in the solution itself.
        /// </summary>
        public void ProjectFinishedGenerating(EnvDTE.Project project)
        {
            creator.ProjectFinishedGenerating();

            SystemState.GlobalComponentActionStates.OpenMainFileWhenAddingComponent = true;

        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
        }

        public void RunFinished()
        {
        }

        public void RunStarted(object obj, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] p)
        {
            if (!GetWizardContext())
            {
                HandleFailure();
            }
            else
            {
                creator = new ArduinoSolutionCreator(wizardContext, ref replacementsDictionary);
            }

            // Reached only on success, since HandleFailure always throws.
            SystemState.GlobalComponentActionStates.OpenMainFileWhenAddingComponent = false;
        }

        bool GetWizardContext()
        {
            bool success = false;
            if (!dte.SuppressUI)
            {
                success = SetContextViaUIWizard();
            }
            else
            {
                wizardContext = SetContextViaAutomationFramework();
                success = wizardContext != null;
            }
            return success;
        }

        ArduinoWizardContext SetContextViaAutomationFramework()
        {
            // With UI suppressed, the IDE folder and sketch path come from an automation object.
            // The first board whose name equals BoardName and the first variant are selected, and
            // First throws if no board matches.
            dynamic autoContext = dte.GetObject("Arduino.ArduinoProjectAutoImportContext");
            var context = new ArduinoWizardContext()
            {
                ArduinoIdeBaseDirectory = autoContext.ArduinoIdeBaseDirectory,
                FullPathToSketch = autoContext.FullPathToSketch
            };

            context.SelectedBoard = context.Boards.First(x => x.Board == autoContext.BoardName);
            context.SelectedVariant = context.Variants.First();
            return context;
        }

        void HandleFailure()
        {
            string messages = string.Empty;
            if(wizardContext != null && wizardContext.HasErrors)
            {

                // Errors are listed only when the dialog left a context that has errors. Otherwise
                // the cancellation carries an empty message.
                messages = string.Format("There is an error in input {0}", string.Join(Environment.NewLine, wizardContext.Errors));
            }
            throw new WizardCancelledException(messages);
        }

        bool SetContextViaUIWizard()
        {
            var wizardUI = new SketchImportWizardUI(this);
            wizardUI.SetDteMainWindowAsOwner();
            var dialogResult = wizardUI.ShowModal();

            if (!dialogResult.HasValue) 
                return false;

            return dialogResult.Value;

        }

        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }

        internal void UpdateContext(ArduinoWizardContext arduinoWizardContext)
        {
            this.wizardContext = arduinoWizardContext;
        }
    }
}
