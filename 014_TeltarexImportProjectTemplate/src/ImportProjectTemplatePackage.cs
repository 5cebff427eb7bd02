using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Teltarex.ImportProjectTemplate.UI;

namespace Teltarex.ImportProjectTemplate
{
	/// <summary>
	/// This is the class that implements the package
	/// exposed by this assembly.
	/// The minimum requirement for a class to be considered a valid package for Visual Studio
	/// is to implement the IVsPackage interface and register itself with the shell.
	/// This package uses the helper classes defined inside the Managed Package Framework (MPF) to do it:
	/// it derives from the Package class that provides the implementation of the IVsPackage interface
	/// and uses the registration attributes defined in the framework to register itself and its
	/// components with the shell. These attributes tell the pkgdef creation utility what data to
	/// put into .pkgdef file.
	/// To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; 
	/// in .vsixmanifest file.
	/// </summary>   
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[Microsoft.VisualStudio.Shell.InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
	[ProvideMenuResource("Menus.ctmenu", 1)]
	[Guid(GuidList.guidImportProjectTemplatePkgString)]
	public sealed class ImportProjectTemplatePackage : Package
	{
		/// <summary>
		/// Default constructor of the package.
		/// </summary>
		public ImportProjectTemplatePackage()
		{
			Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
		}

		/////////////////////////////////////////////////////////////////////////////
		// Overridden Package Implementation
		
		protected override void Initialize()
		{
			Trace.WriteLine (string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
			// base.Initialize must run first so GetService can supply the menu command service.
			base.Initialize();

			OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
			// The command is registered only when the service is available; otherwise the menu
			// item does nothing.
			if ( null != mcs )
			{
				// Create the command for the menu item.
				CommandID menuCommandID = new CommandID(GuidList.guidImportProjectTemplateCmdSet, (int)PkgCmdIDList.cmdidImportProjectTemplate);
				// Ties the menu item's command set GUID and command id to the callback that opens
				// the dialog.
				MenuCommand menuItem = new MenuCommand(MenuItemCallback, menuCommandID );
				mcs.AddCommand( menuItem );
			}
		}

	    /// <summary>
	    /// This function is the callback used to execute a command when the a menu item is clicked.
	    /// See the Initialize method to see how the menu item is associated to this function using
	    /// the OleMenuCommandService service and the MenuCommand class.
	    /// </summary>
	    private void MenuItemCallback(object sender, EventArgs e)
		{
	        var dialog = new ImportProjectTemplateUI();
            dialog.ShowModal();
        }
	}
}
