/*
 * Hosts the pages of an IAvrWizard<T> in one panel and drives Previous, Next, Finish, Cancel and
 * Enter-key navigation between them, under a shared header and above a progress strip. Initialize
 * takes the form and the wizard, hooks and initializes each page, adds the pages to
 * panelWizardPages in wizard order and shows the first one. _currentPageIndex is the one cursor
 * into both _wizardPages and panelWizardPages.Controls, so the two must keep the same order. Next
 * and Finish first ask the current page through TryLeaveCurrentPage, and pages can toggle buttons,
 * report background progress or request navigation through events.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Extensions;

#endregion

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
	/// <summary>
	/// Implements a wizard control that incorporates multiple wizard pages and an extensible
	/// mechanism to load and control the execution of the pages, using an instance of IAvrWizard<T>. 
	/// </summary>
	public partial class AvrProjectWizardControl<T> : UserControl
	{
		#region Fields

        /// <summary>
        /// Pages in wizard order; an index here names the same page as the same index in
        /// panelWizardPages.Controls.
        /// </summary>
        private List<IAvrWizardPage<T>> _wizardPages = new List<IAvrWizardPage<T>>();
		private IAvrProjectWizardForm<T> _form;
		private IAvrWizard<T> _wizard;
		/// <summary>
		/// Index of the shown page; it starts at 0 and only DisplayWizardPage changes it, after a
		/// range check.
		/// </summary>
		private int _currentPageIndex;
		
		#endregion

		#region Constructors

		public AvrProjectWizardControl()
		{
			_currentPageIndex = 0;
			this.InitializeComponent();
		}

		#endregion

		#region AvrProjectWizardControl<T> Methods

		/// <summary>
		/// Call once after construction, before the control is used: it sets the form title, hooks
		/// and initializes each page with the wizard's shared state, then shows page 0.
		/// </summary>
		public void Initialize(IAvrProjectWizardForm<T> form, IAvrWizard<T> wizard)
		{
			_form = form;
		    _wizard = wizard;

            _form.Title = _wizard.Title;

            foreach (var page in _wizard.Pages)
            {
                AddPage(page, _wizard.State);
            }

		    // The pages must be in the panel before the first display, because DisplayWizardPage
		    // looks pages up by index in panelWizardPages.Controls.
		    this.LoadWizardPages();

			this.DisplayWizardPage(_currentPageIndex);
			
            // Runs last so that the KeyDown handler also reaches the controls inside the pages
            // just added.
            SubscribeRecursively(this.Controls);
		}

	    #endregion

        #region Properties

        /// <summary>
        /// Asks the shown page for a fresh customizer each time instead of returning the one cached
        /// in AddPage; with no pages, index 0 throws ArgumentOutOfRangeException.
        /// </summary>
        public WizardPageCustomizer CurrentWizardPageCustomizer
        {
            get { return _wizardPages[_currentPageIndex].GetWizardPageCustomizer(); }
        }

        #endregion
	
		#region Private Methods

        private void AddPage(IAvrWizardPage<T> wizardPage, T state)
        {
            if (wizardPage == null)
            {
                throw new ArgumentNullException("wizardPage");
            }

            // The handlers are attached before Initialize, so any status or navigation event the
            // page raises while initializing is already handled.
            wizardPage.WizardPageBackgroupOperationStatusChanged += OnWizardPageBackgroundOperationStatusChanged;
            wizardPage.WizardFinishAllowedStatusChanged += OnWizardFinishAllowedStatusChanged;
            wizardPage.WizardNextAllowedStatusChanged += OnWizardNextAllowedStatusChanged;
            wizardPage.WizardPreviousAllowedStatusChanged += OnWizardPreviousAllowedStatusChanged;
            wizardPage.WizardNavigatePage += OnWizardNavigatePage;

            wizardPage.Initialize(state);

            // The customizer is cached on the page after Initialize; DisplayWizardPage and
            // TryLeaveCurrentPage read this cached one.
            wizardPage.WizardPageCustomizer = wizardPage.GetWizardPageCustomizer();

            _wizardPages.Add(wizardPage);
        }

        private void LoadWizardPages()
        {
            foreach (var page in _wizardPages)
            {
                // Each page must derive from UserControl, because the result of the cast is used
                // without a null check.
                var userControl = page as UserControl;

                userControl.Dock = DockStyle.Fill;
                // Every page starts hidden, disabled and out of the tab order; DisplayWizardPage
                // reveals one at a time.
                SetPageVisibleStatus(userControl, false);
                
                panelWizardPages.Controls.Add(userControl);
            }
        }

        private void DisplayWizardPage(int currentPageIndex)
        {
            // An out-of-range index leaves everything as it is. With 3 pages, Next on index 2 asks
            // for index 3 and returns here, so the last page stays shown.
            if (currentPageIndex < 0 || currentPageIndex >= _wizardPages.Count)
            {
                return;
            }

            // The old page is hidden using _currentPageIndex before that field moves to the new
            // index.
            SetPageVisibleStatus(panelWizardPages.Controls[_currentPageIndex], false);

            var newControl = panelWizardPages.Controls[currentPageIndex];
            SetPageVisibleStatus(newControl, true);
		
			var wizardPage = newControl as IAvrWizardPage<T>;
			
			// This is set before the button states below because IsFirstPage and IsLastPage read
			// this field.
			_currentPageIndex = currentPageIndex;

            if (wizardPage == null)
            {
                 return;
            }

            // The Previous button is only enabled when the page allows it and this is not
            // the first page. Same for the Next button and the last page.
            buttonPrevious.Enabled = wizardPage.WizardPageCustomizer.EnablePreviousButton && ! IsFirstPage();

            buttonNext.Enabled = wizardPage.WizardPageCustomizer.EnableNextButton && ! IsLastPage();

            buttonFinish.Enabled = wizardPage.WizardPageCustomizer.EnableFinishButton;

            buttonCancel.Enabled = wizardPage.WizardPageCustomizer.EnableCancelButton;

            buttonPrevious.Text = wizardPage.WizardPageCustomizer.PreviousButtonText;

            buttonNext.Text = wizardPage.WizardPageCustomizer.NextButtonText;

            buttonFinish.Text = wizardPage.WizardPageCustomizer.FinishButtonText;

            buttonCancel.Text = wizardPage.WizardPageCustomizer.CancelButtonText;

            // LoadPage runs before the titles are read, so a title the page sets while loading is
            // the one shown.
            wizardPage.LoadPage();

            labelWizardPageTitle.Text = wizardPage.WizardPageCustomizer.PageTitle;
			
			labelWizardPageSubTitle.Text = wizardPage.WizardPageCustomizer.PageSubTitle;
        }

        private bool IsLastPage()
        {
            return _currentPageIndex == (_wizardPages.Count - 1);
        }

        private bool IsFirstPage()
        {
            return _currentPageIndex == 0;
        }

        private void ButtonPreviousClick(object sender, EventArgs e)
        {
            try
            {
                // On the first page this does nothing; otherwise it steps back without asking the
                // current page to leave.
                if (_currentPageIndex > 0)
                {
                    this.DisplayWizardPage(_currentPageIndex - 1);
                }
            }
            catch (Exception ex)
            {
                this.ReportWizardExecutionError(ex);
                throw;
            }
        }

		private void ButtonNextClick(object sender, EventArgs e)
		{
            GotoNextWizardPage();
		}
		
		private void ButtonFinishClick(object sender, EventArgs e)
		{
			FinishWizard();
		}

        private void ButtonCancelClick(object sender, EventArgs e)
        {
            try
            {
                // The wizard's cancel check decides, and the form closes with Cancel only when it
                // returns true. Errors here are reported but, unlike in Previous, Next and Finish,
                // not rethrown.
                if (_wizard.TryCancelWizard())
                {
                    _form.CloseForm(DialogResult.Cancel);
                }
            }
            catch (Exception ex)
            {
                this.ReportWizardExecutionError(ex);
            }
        }

        private void GotoNextWizardPage()
        {
            try
            {
                // A page that refuses to be left keeps the wizard where it is.
                if (!this.TryLeaveCurrentPage())
                {
                    return;
                }

                // On the last page this asks for an index past the end, which DisplayWizardPage
                // ignores.
                this.DisplayWizardPage(_currentPageIndex + 1);
            }
            catch (Exception ex)
            {
                this.ReportWizardExecutionError(ex);
                throw;
            }
        }

        private void FinishWizard()
        {
            try
            {
                if (!this.TryLeaveCurrentPage())
                {
                    return;
                }

                // All four buttons are disabled before the finish handler runs, so none of them
                // can start another action while it runs and the form closes.
                buttonPrevious.Enabled = false;
                buttonNext.Enabled = false;
                buttonFinish.Enabled = false;
                buttonCancel.Enabled = false;

                // The finish handler runs before the form closes with OK; if the handler throws,
                // the close is skipped and the error is reported and rethrown.
                _wizard.OnWizardFinished();   
                _form.CloseForm(DialogResult.OK);
            }
            catch (Exception ex)
            {
                this.ReportWizardExecutionError(ex);
                throw;
            }
        }

        private void ReportWizardExecutionError(Exception ex)
        {
            // Only the exception's Message goes into the text. Its InnerException goes to the
            // Status separately, with code 13000 and Error severity, and the wizard title becomes
            // the dialog title.
            var message = string.Format("An error occurred in the AVRGCC Project Wizard. The wizard operations will be cancelled. Error details: {0}",
                ex.Message);
            var status = new Status(13000, StatusSeverity.Error, message, ex.InnerException);
            status.InteractiveMessageTitle = _wizard.Title;
            ATServiceProvider.StatusService.ReportStatusInteractive(status);
        }

        private void OnWizardPageBackgroundOperationStatusChanged(object sender, WizardPageBackgroundOperationStatusChangedEventArgs args)
        {
            // Start and ReportProgress show the progress strip and a wait cursor. Any other status
            // pushes one last percentage and message, then hides the strip and restores the
            // default cursor.
            if (args.BackgroundOperationStatus == WizardPageBackgroundOperationStatus.Start ||
                args.BackgroundOperationStatus == WizardPageBackgroundOperationStatus.ReportProgress)
            {
                wizardProgressControl.Visible = true;
                wizardProgressControl.Enabled = true;
                wizardProgressControl.SetProgress(args.Percentage, args.Message);
                this.Cursor = Cursors.WaitCursor;
            }
            else
            {
                wizardProgressControl.SetProgress(args.Percentage, args.Message);
                wizardProgressControl.Visible = false;
                wizardProgressControl.Enabled = false;
                this.Cursor = Cursors.Default;
            }
        }
        
        /// <summary>
        /// Each of the three allowed-status handlers sets only its own button's Enabled state;
        /// DisplayWizardPage recomputes all the buttons on the next page change.
        /// </summary>
        private void OnWizardFinishAllowedStatusChanged(object sender, WizardFinishAllowedStatusChangedEventArgs args)
        {
            if (args != null)
            {
                buttonFinish.Enabled = args.WizardFinishAllowed;
            }
        }

        private void OnWizardNextAllowedStatusChanged(object sender, WizardNextAllowedStatusChangedEventArgs args)
        {
            if (args != null)
            {
                buttonNext.Enabled = args.WizardNextAllowed;
            }
        }

        private void OnWizardPreviousAllowedStatusChanged(object sender, WizardPreviousAllowedStatusChangedEventArgs args)
        {
            if (args != null)
            {
                buttonPrevious.Enabled = args.WizardPreviousAllowed;
            }
        }

        private void OnWizardNavigatePage(object sender, WizardPageNavigationEventArgs args)
        {
            if (args != null)
            {
                // Navigation that a page requests goes through the same button states as a user
                // click, so a disabled button is ignored.
                switch (args.WizardNavigationCode)
                {
                    case NavigationCode.Previous:
                        if (buttonPrevious.Enabled)
                        {
                            ButtonPreviousClick(this, new EventArgs());
                        }
                        break;
                    // Next falls back to Finish when Next is disabled, for example on the last
                    // page, where DisplayWizardPage disables Next. Finish falls back to Next in
                    // the same way.
                    case NavigationCode.Next:
                        if (buttonNext.Enabled)
                        {
                            this.ButtonNextClick(this, new EventArgs());
                        }
                        else if (buttonFinish.Enabled)
                        {
                            ButtonFinishClick(this, new EventArgs());
                        }
                        break;
                    case NavigationCode.Cancel:
                        if (buttonCancel.Enabled)
                        {
                            this.ButtonCancelClick(this, new EventArgs());
                        }
                        break;
                    case NavigationCode.Finish:
                        if (buttonFinish.Enabled)
                        {
                            ButtonFinishClick(this, new EventArgs());
                        }
                        else if (buttonNext.Enabled)
                        {
                            ButtonNextClick(this, new EventArgs());
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// One flag sets Enabled, Visible and TabStop together, so a hidden page can't take input
        /// or tab focus.
        /// </summary>
        private static void SetPageVisibleStatus(Control wizardPageControl, bool enabled)
        {
            wizardPageControl.Enabled = enabled;
            wizardPageControl.Visible = enabled;
            wizardPageControl.TabStop = enabled;
        }

        private void AvrProjectWizardControlKeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves forward on any page but the last and finishes on the last one; with no
            // pages, lastPageIndex is -1 and neither branch runs. Both paths still ask the current
            // page through TryLeaveCurrentPage.
            if (e.KeyCode == Keys.Enter)
            {
                int lastPageIndex = _wizardPages.Count - 1;

                if (_currentPageIndex < lastPageIndex)
                {
                    GotoNextWizardPage();
                }
                else if (_currentPageIndex == lastPageIndex)
                {
                    FinishWizard();
                }
            }
            
            // Handled stays false, so the key event goes on to its normal processing after this.
            e.Handled = false;
        }

        /// <summary>
        /// Walks the control tree depth-first, hooking children before their parent, so Enter
        /// pressed in any nested control reaches the KeyDown handler; the designer code hooks the
        /// control itself.
        /// </summary>
        private void SubscribeRecursively(Control.ControlCollection controlCollection)
        {
            foreach (Control c in controlCollection)
            {
                var childColleciton = c.Controls;
                if(childColleciton.Count > 0)
                {
                    SubscribeRecursively(childColleciton);
                }

                if (c != null)
                {
                    c.KeyDown += AvrProjectWizardControlKeyDown;
                }
            }
        }

        private bool TryLeaveCurrentPage()
        {
            var leaveResult = true;
            // Finds the current page in the panel by index; a control that isn't an
            // IAvrWizardPage<T> can always be left.
            var wizardPage = this.panelWizardPages.Controls[_currentPageIndex] as IAvrWizardPage<T>;

            if (wizardPage != null)
            {
                string errorMessage;
                leaveResult = wizardPage.TryLeavePage(out errorMessage);
                // A refused leave shows a warning only when the page gave a message and a dialog
                // service exists; otherwise the refusal is silent.
                if (!leaveResult && !string.IsNullOrEmpty(errorMessage))
                {
                    var dialogService = ATServiceProvider.DialogService;
                    if (dialogService != null)
                    {
                        dialogService.ShowDialog(null, errorMessage, wizardPage.WizardPageCustomizer.PageTitle, null,
                            DialogIcon.Warning);
                    }
                }
            }

            return leaveResult;
        }


		#endregion
	}
}
