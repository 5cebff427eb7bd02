/*
 * Defines the wizard that imports AVR32 Studio projects. The constructor creates one conversion
 * engine and hands it to both pages, so the project selection page and the conversion and progress
 * page share it. The pages are listed with selection first and conversion second. The wizard state
 * is supplied through Initialize. Finishing does nothing and cancelling is always allowed.
 */
using System.Collections.Generic;
using System.Windows;
using ObvaFen.Services.Device;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.UI;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Wizard;
using Microsoft.VisualStudio.Shell.Interop;
using ProjectImporter.Core.UI;
using ProjectImporter.Core.Utilities;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.UI {
    internal class Avr32ProjectImportWizard : IAvrWizard<AvrWizardState> {
        private readonly List<IAvrWizardPage<AvrWizardState>> pages;
        /// <summary>
        /// Starts with an empty handler so the event can be raised without a null check.
        /// </summary>
        public event WizardStateChangedEventHandler<AvrWizardState> WizardUserStateChanged = (sender, state) => { };

        public Avr32ProjectImportWizard() {
            new Avr32ProjectImportInput();
            var conversionEngine = new AVR32ConversionEngine();

            // Both pages receive the same engine instance, so the selection made on one page is
            // available to the conversion on the other.
            conversionAndProgressPage = new AvrProjectConversionAndProgressPage(conversionEngine);
            eclipseProjectsSelectionPage = new EclipseProjectsSelectionPage(conversionEngine);
            
            // List order sets page order: project selection, then conversion and progress.
            pages = new List<IAvrWizardPage<AvrWizardState>>() {
                eclipseProjectsSelectionPage, conversionAndProgressPage
            };
        }

        public string Title {
            get {
                return "Import AVR32 Studio Project";
            }
        }

        public void OnWizardFinished() {
        }

        private void LoadSolution(string solutionPath) {
            // Opens the solution through the shell's solution service with the silent open option.
            ShellServices.IVsSolution().OpenSolutionFile((uint)__VSSLNOPENOPTIONS.SLNOPENOPT_Silent, solutionPath);
        }

        public bool TryCancelWizard() {
            return true;
        }

        /// <summary>
        /// Implemented explicitly, so the pages are reachable only through the IAvrWizard
        /// interface.
        /// </summary>
        IList<IAvrWizardPage<AvrWizardState>> IAvrWizard<AvrWizardState>.Pages {
            get {
                return pages;
            }
        }

        public void Initialize(AvrWizardState state) {
            State = state;
        }

        public AvrWizardState State {
            get;
            set;
        }

        private readonly AvrProjectConversionAndProgressPage conversionAndProgressPage;

        private readonly EclipseProjectsSelectionPage eclipseProjectsSelectionPage;
    }
}
