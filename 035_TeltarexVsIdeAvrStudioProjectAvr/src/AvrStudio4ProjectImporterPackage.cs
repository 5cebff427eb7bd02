using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;

using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.UI;
using Teltarex.VsIde.AvrStudio.Project.Assembler;

using ObvaFen.Services;
using ProjectImporter.Core;
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter
{
	/// <summary>
	/// This is Avr Studio Importer package
	/// The attributes allows the package appear          in the help/about dialog box
	/// and  provides Visual studio with metadata needed  to load the package 
	/// ProvideMenuResourceAttribute to attach the menu                                     
	/// </summary>
	[PackageRegistration(UseManagedResourcesOnly=true)]
	[InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
	[ProvideMenuResourceAttribute("Menus.ctmenu", 1)]
	[Guid(GuidList.guidAvrStudio4ProjectImporterPkgString)]
	[ProvideAutomationObjectAttribute("AVRStudio.AVR4ConversionEngineCreator")]
	public sealed class AvrStudio4ProjectImporterPackage : Package
	{
		/// <summary>
		/// Default constructor of the package.
		/// Inside this method you can place any initialization code that does not require 
		/// any Visual Studio service because at this point the package object is created but 
		/// not sited yet inside Visual Studio environment. The place to do all the other 
		/// initialization is the Initialize method.
		/// </summary>
		public AvrStudio4ProjectImporterPackage()
		{
			Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
		}

		/// <summary>
		/// Initialization of the package; this method is called right after the package is sited, so this is the place
		/// where you can put all the initialization code that rely on services provided by VisualStudio.
		/// </summary>
		protected override void Initialize()
		{
			Trace.WriteLine (string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
			base.Initialize();

			// Project factories are registered before the menu command, so the wizard can create
			// projects once invoked.
			AvrProjectFactoryRegistrar.Register();

			OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
			// The command service can be absent in some hosting modes; then no menu item is added.
			if ( null != mcs )
			{							
				// Command ID 256 must match the command defined in the menu resource.
				CommandID menuCommandID = new CommandID(GuidList.guidAvrStudio4ProjectImporterCmdSet, 256);					
				MenuCommand menuItem = new MenuCommand(new EventHandler(MenuItemCallback), menuCommandID );					
				mcs.AddCommand( menuItem );
			}
		}

		private void MenuItemCallback(object sender, EventArgs e)
		{
			//Now lets check for a pre-requisite condition - if the solution is already open before importing then abort with a warning message.
			//if not we will need to create a solution and then attach this to the newly created solution
			//we do null checks as there may be scenario in which the Visual Studio's hosting mode precludes availability of services,
			//so the null checks prevent us from causing cascade of erros into Visual Studio
			if (Prerequisite.VerifyIfSolutionExistAndNeedToContinue() == false)
			{
				// Stops when a solution is already open and the user chose not to continue.
				return;
			}

			Avr4ProjectImportWizard wizard = new Avr4ProjectImportWizard();
			AvrProjectWizardHostForm<AvrWizardState> host =
				new AvrProjectWizardHostForm<AvrWizardState>() { Wizard = wizard };

			IUIService uiService = ATServiceProvider.GetService<IUIService, IUIService>();
			IVsUIShell shell = ATServiceProvider.GetService<SVsUIShell, IVsUIShell>();
			if (shell != null)
			{
				// Modeless windows are disabled while the wizard dialog is shown and enabled again
				// afterwards; an exception from ShowDialog would skip the re-enable.
				shell.EnableModeless(0/*False*/);
			}
			uiService.ShowDialog(host);
			if (shell != null)
			{
				shell.EnableModeless(1/*True*/);
			}
		}

		/// <summary>
		/// This function is called when someone tries to get an automation object from your package.
		/// </summary>
		/// <param name="name">The name of the automation object being generated.</param>
		/// <returns>An instance of the object if successful, null if not.</returns>
		protected override object GetAutomationObject(string name)
		{
			// Automation clients obtain the creator by this name, which matches the
			// ProvideAutomationObject registration.
			if (name == AVR4ConversionEngineCreator.AutomationName)
			{
				return new AVR4ConversionEngineCreator();
			}
			else
			{
				return base.GetAutomationObject(name);
			}
		}		
	}
}
