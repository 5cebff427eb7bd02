/*
 * Hosts an AvrProjectWizardControl<T> that fills a fixed WinForms dialog and exposes it through
 * IAvrProjectWizardForm<T>. The caller sets Wizard before the form loads. The Load handler then
 * passes the form and the wizard to the control, which drives the pages. The dialog ends when
 * DialogResult is assigned, either through CloseForm or by pressing Escape. F1 help is picked from
 * the title of the page currently shown.
 */
using System;
using System.Windows.Forms;
using ObvaFen.Services;
using WSHelper = ObvaFen.Utilities.Shell.ShellServices;

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
	public partial class AvrProjectWizardHostForm<T> : Form, IAvrProjectWizardForm<T>
	{
		AvrProjectWizardControl<T> projectWizardControl;		
		public AvrProjectWizardHostForm()
		{
			InitializeComponent();            
		}

		#region IAvrProjectWizard_Members
		public string Title
		{
			get
			{
				return this.Text;
			}
			set
			{
				this.Text = value;
			}
		}

		/// <summary>
		/// Assigning DialogResult on a modally shown form closes it, so this both records the
		/// result and ends the dialog.
		/// </summary>
		public void CloseForm(DialogResult result)
		{
			DialogResult = result;
		}

		private void AvrProjectWizardHostForm_Load(object sender, EventArgs e)
		{
			// A failure is reported as an error status with code 13000 and then rethrown, so the
			// caller of ShowDialog still sees it. A null Wizard leaves the control uninitialised.
			try
			{
				//See which wizard page needs to be opened.
				if(Wizard != null)
				{
					projectWizardControl.Initialize(this, Wizard);
				}
			}
			catch(Exception ex)
			{
				ATServiceProvider.StatusService.ReportStatus(new Status(13000,
					StatusSeverity.Error, ex.Message));
				throw;
			}
		}

		public IAvrWizard<T> Wizard { get; set; }

		#endregion

        private void AvrProjectWizardHostForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Take an educated guess at the help topics that the current wizard page might be connected to
            string helpTopic = "";

            // Matches the exact page title from the current page customizer. Any title not listed
            // falls back to the generic "VS.Ambient" keyword.
            switch (projectWizardControl.CurrentWizardPageCustomizer.PageTitle)
            {
                case "Device Selection":
                    helpTopic = "editing_target_project_settings";
                    break;
                case "Debug Platforms Selection":
                    helpTopic = "editing_target_project_settings";
                    break;
                case "Import AVR Studio 4 Project":
                    helpTopic = "Teltarex.VsIde.Import.AVRStudio.4.Project";
                    break;
                case "Import AVR32 Studio Project":
                    helpTopic = "Teltarex.VsIde.Import.AVRStudio.32.Project";
                    break;
                case "Object File Path and Project Name Selection":  // Import from .elf or .hex
                    helpTopic = "Teltarex.VsIde.AvrStudio.Project.ObjectFileForDebugging";
                    break;
                default:
                    helpTopic = "VS.Ambient";
                    break;
            }

            WSHelper.Help().DisplayTopicFromF1Keyword(helpTopic);
        }

        /// <summary>
        /// Close form if user hits ESC key.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // KeyPreview is set in InitializeComponent, so Escape reaches this handler even when a
            // child control has focus. Assigning Cancel closes the modal form.
            if (e.KeyCode == Keys.Escape)
            {
                this.DialogResult = DialogResult.Cancel;
            }

            base.OnKeyDown(e);
        }
    }
}
