namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
	// AvrGccBaseToolchainSettingsPage - Implementation of a property page to set settings appropriate for each
	// of the available avr-gcc toolchain(s).

	using System;
	using System.Runtime.InteropServices;

	using global::ObvaFen.Services;
	using global::ObvaFen.Utilities;
	using Teltarex.VsIde.AvrStudio.Project.Management;
	using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;

	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;
 
	[CLSCompliant(false), ComVisible(true)]
	public class AvrGccBaseToolchainSettingsPage : AvrToolchainSettingsPage
	{
		public AvrGccBaseToolchainSettingsPage()
		{

		}

		/// <summary>
		///  Performs custom operation necessary to other property page when any change is performed in current page
		/// </summary>
		protected override void PerformAdditionalOpOnExternalPropertyPageChange()
		{
			base.PerformAdditionalOpOnExternalPropertyPageChange();
			this.PerformAdditionalBindOperations();
			// Changes made in another page are not this page's own edits, so this page stays
			// clean.
			this.IsDirty = false;
		}

		/// <summary>
		/// Perform additional operations not relevant for the common parts to be done after binding is complete
		/// </summary>
		protected override void PerformAdditionalBindOperations()
		{
			try
			{
				// When projects are loaded back, need to excplicitly enable update of status - after fetched
				// from project file
				this.ToolchainSettingsHostCtrl.EnableStatusControl(true);
			}
			catch (Exception ex)
			{
				ATServiceProvider.StatusService.ReportStatus(new Status((int)ATMessageId.AVRGCC_PROJECTSYSTEM_MISC_ERRORS, StatusSeverity.Warning, "Could not manipulate the control status", ex));
			}
		}
	}
}
