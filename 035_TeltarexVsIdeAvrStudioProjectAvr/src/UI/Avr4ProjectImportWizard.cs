using System.Collections.Generic;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using ProjectImporter.Core.UI;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.UI
{
    class Avr4ProjectImportWizard : IAvrWizard<AvrWizardState>
    {
        private readonly List<IAvrWizardPage<AvrWizardState>> _pages;
        private readonly Avr4ProjectSelectionPage _projectSelectionPage;
        private readonly AvrProjectConversionAndProgressPage _conversionAndProgressPage;

        private ProjectImport.Core.Framework.ConversionSettings settings;

        public ProjectImport.Core.Framework.ConversionSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public Avr4ProjectImportWizard()
        {
            State = new AvrWizardState
                    {
                        AllowedFamilies = DeviceFamily.AllFamilies,
                        Device = string.Empty,
                        Platform = global::ObvaFen.Extensibility.Toolchain.Platforms.All
                    };
            // One settings object is shared by the selection page and the engine, so the paths the
            // user picks reach the conversion.
            settings = new ProjectImport.Core.Framework.ConversionSettings();
            _projectSelectionPage = new Avr4ProjectSelectionPage(settings);
            AVR4ConversionEngine conv = new AVR4ConversionEngine(this.settings);
            _conversionAndProgressPage = new AvrProjectConversionAndProgressPage(conv);            
            // Page order matters: project selection fills the settings before the conversion page
            // runs.
            _pages = new List<IAvrWizardPage<AvrWizardState>>
                         {
                             _projectSelectionPage,						 
                             _conversionAndProgressPage
						 };
        }
        #region IAvrWizard<AvrWizardState> Members

        /// <summary>
        /// Returns the title of the dialog 
        /// </summary>
        public string Title
        {
            get
            {
				return "Import AVR Studio 4 Project";
            }
        }
        /// <summary>
        /// Optional method which is invoked when the wizard hosting form is closed after user has hit the finish button.
        /// </summary>
        public void OnWizardFinished()
        {
        }

        /// <summary>
        /// Returns whether the cancellation request can be honoured. If a task is still running,  and it does 
        ///not support cancel due to any reason, this method should respond accordingly.
        /// </summary>
        /// <returns>Tru if dialog can be closed; False otherwise</returns>
        public bool TryCancelWizard()
        {
            //Return true if it is ok to close the host form; false otherwise
            //Eg. background task is not cancellable.
            return true;
        }

        /// <summary>
        /// List of pages that should be displayed and the sequence in which they should be hosted.
        /// </summary>
        IList<IAvrWizardPage<AvrWizardState>> IAvrWizard<AvrWizardState>.Pages
        {
            get { return _pages; }
        }
        #endregion

        #region IAvrWizard<AvrWizardState> Event notifiers
        public event WizardStateChangedEventHandler<AvrWizardState> WizardUserStateChanged;

        public void RaiseUserStateChanged(object sender, AvrWizardState args)
        {
            if (WizardUserStateChanged != null)
            {
                // The sender is always passed as null, not the given sender.
                WizardUserStateChanged(null, args);
            }
        }
        #endregion

        public void Initialize(AvrWizardState state)
        {
            // Replaces the default state built in the constructor.
            State = state;
        }

        #region IPageStateProvider<AvrWizardState> Members

		public AvrWizardState State
		{
			get;
			set;
		}

        #endregion
    }
}
