#region Using directives

using System;
using System.Collections.Generic;

#endregion

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions
{
    /// <summary>
    /// AVR wizard class used to register all the pages in the wizard
    /// </summary>
    public class GenericWizard : IAvrWizard<AvrWizardState>
    {
        #region Fields

        private IList<IAvrWizardPage<AvrWizardState>> pages;

        private Func<AvrWizardState, bool> onWizardCancellingHandler;
        private Action<AvrWizardState> onWizardFinishedHandler;

        private string title;

        #endregion

        #region Constructors

        /// <summary>
        /// Null handlers are allowed. OnWizardFinished then does nothing and TryCancelWizard
        /// returns true.
        /// </summary>
        public GenericWizard(IList<IAvrWizardPage<AvrWizardState>> pages, AvrWizardState state, string title, Func<AvrWizardState, bool> onWizardCancellingHandler, Action<AvrWizardState> onWizardFinishedHandler)
        {
            this.pages = pages;
            this.State = state;
            this.title = title;
            this.onWizardCancellingHandler = onWizardCancellingHandler;
            this.onWizardFinishedHandler = onWizardFinishedHandler;
        }

        /// <summary>
        /// Defaults the finish handler to a no-op.
        /// </summary>
        public GenericWizard(IList<IAvrWizardPage<AvrWizardState>> pages, AvrWizardState state, string title, Func<AvrWizardState, bool> onWizardCancellingHandler)
            : this(pages, state, title, onWizardCancellingHandler, (x => { }))
        {
        }

        /// <summary>
        /// Defaults the cancel handler to always allow cancelling.
        /// </summary>
        public GenericWizard(IList<IAvrWizardPage<AvrWizardState>> pages, AvrWizardState state, string title)
            : this(pages, state, title, (x => true))
        {
        }

        /// <summary>
        /// Defaults the title, which the control shows as the form title and in error reports.
        /// </summary>
        public GenericWizard(IList<IAvrWizardPage<AvrWizardState>> pages, AvrWizardState state)
            : this(pages, state, "AVR Wizard")
        {
        }

        #endregion

        #region IAvrWizard<AvrWizardState> Members

        /// <summary>
        /// Returns the title of the wizard that will be used on the wizard window title and in the wizard status bar
        /// </summary>
        public string Title
        {
            get { return this.title; }
        }

        /// <summary>
        /// Returns the ordered list of pages that belongs to the wizard.
        /// </summary>
        public IList<IAvrWizardPage<AvrWizardState>> Pages
        {
            get
            {
                return this.pages;
            }
        }
        /// <summary>
        /// Will be called when the wizard has finished, passing the shared state to the finish handler.
        /// </summary>
        public void OnWizardFinished()
        {
            if (onWizardFinishedHandler != null)
            {

                // Receives the current State, which Initialize may have replaced.
                onWizardFinishedHandler(State);
            }
        }

        /// <summary>
        /// Will be called to see if the wizard can be cancelled.
        /// </summary>
        public bool TryCancelWizard()
        {
            if (onWizardCancellingHandler != null)
            {
                return onWizardCancellingHandler(State);
            }

            return true;
        }

        /// <summary>
        /// Pages are given State when the wizard control initializes. Replacing it afterwards
        /// leaves those pages on the old instance.
        /// </summary>
        public void Initialize(AvrWizardState State)
        {
            this.State = State;
        }

        public AvrWizardState State { get; set; }

        #endregion
    }
}
