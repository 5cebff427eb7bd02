namespace Teltarex.VsIde.AvrStudio.Debugging.TargetView {
	using System;
	using System.Diagnostics;
	using System.Runtime.InteropServices;
	using System.ComponentModel.Design;
	using Microsoft.Win32;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.Shell;
	using global::ObvaFen.Utilities.Shell;
	using Teltarex.VsIde.AvrStudio.Utils.Windows;

	/// <summary>
	/// This is the class that implements the package exposed by this assembly.
	///
	/// The minimum requirement for a class to be considered a valid package for Visual Studio
	/// is to implement the IVsPackage interface and register itself with the shell.
	/// This package uses the helper classes defined inside the Managed Package Framework (MPF)
	/// to do it: it derives from the Package class that provides the implementation of the
	/// IVsPackage interface and uses the registration attributes defined in the framework to
	/// register itself and its components with the shell.
	///
	/// The entry point for the Package is Initialize().
	/// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)] // Info on this package for Help/About
    [ProvideLoadKey("Standard", "1.0", "AVR Studio Target View", "Teltarex Corporation", 104)]
    [ProvideMenuResource(1000, 1)] // Offer some menu items
    [ProvideToolWindow(typeof(TargetsWindow), Style = VsDockStyle.Tabbed, MultiInstances = false, Window = "3AE79031-E1BC-11D0-8F78-00A0C9110057", Orientation = ToolWindowOrientation.Right, Transient = false)]
    [Guid(GuidList.guidTargetViewPkgString)]
    public sealed class TargetViewPackage : Package {
        
		/// <summary>
		/// Default constructor of the package.
		/// Inside this method you can place any initialization code that does not require
		/// any Visual Studio service because at this point the package object is created but
		/// not sited yet inside Visual Studio environment. The place to do all the other
		/// initialization is the Initialize method.
		/// </summary>
        public TargetViewPackage() {
            Trace.WriteLine("Entering constructor for: " + this.ToString());
        }

		/// <summary>
		/// Function that is called when the user clicks on the menu or toolbar command to show
		/// the Target View.
		/// </summary>
		private void ShowToolWindow(object sender, EventArgs e) {
            ToolWindowPane pane = null;
			// Get the instance number 0 of this tool window. This window is single instance so this instance
			//  is actually the only one.
			// The last flag is set to true so that if the tool window does not exists it will be created.
			try {
                // Passing true creates the window on first use; id 0 is the only instance because
                // the window is registered with MultiInstances false.
                pane = this.FindToolWindow(typeof(TargetsWindow), 0, true);
			}
			catch(Exception x) {
				// A creation failure is reported to the user instead of thrown, leaving pane null
				// so the show step below is skipped.
				global::ObvaFen.Services.IStatus s = new global::ObvaFen.Services.Status(20500, global::ObvaFen.Services.StatusSeverity.Error, "Unable to create the target view.", x);
				global::ObvaFen.Services.ATServiceProvider.StatusService.ReportStatusInteractive(s);
			}
			// Frame can be null if creation failed partway; Show's HRESULT is turned into an
			// exception by ThrowOnFailure.
			if ((null != pane) && (null != pane.Frame)) {
                ErrorHandler.ThrowOnFailure(((IVsWindowFrame)(pane.Frame)).Show());
			}
		}


        private void AddTargetWizard(object sender, EventArgs e) {
            Trace.WriteLine("Launching Add new target wizard.");
            var dlg = new AddTargetDialog();
            
            // Owning the dialog by the IDE main window keeps the modal wizard in front of the IDE
            // and blocks it until closed.
            dlg.SetDteMainWindowAsOwner();
            dlg.ShowModal();
        }
        
        /////////////////////////////////////////////////////////////////////////////
		// Overriden Package Implementation
		#region Package Members

		/// <summary>
		/// Initialization of the package; this method is called right after the package is sited, so this is the place
		/// where you can put all the initialization code that rely on services provided by VisualStudio.
		/// </summary>
		protected override void Initialize() {
                Trace.WriteLine (string.Format("Initializing {0}", this.ToString()));
                // Base initialization comes first so that GetService below can reach the shell's
                // services.
                base.Initialize();

                // Add our command handlers for menu (commands must exist in the .vsct file)
                var mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;

                // With no menu command service the commands are skipped, but the tool hook below
                // is still registered.
                if (null != mcs) {
                    // Create the command for the menu item.
                    CommandID menuCommandID = new CommandID(GuidList.guidTargetViewCmdSet, (int)PkgCmdIDList.cmdidTargets);
                    MenuCommand menuItem = new MenuCommand(new EventHandler(ShowToolWindow), menuCommandID);
                    mcs.AddCommand(menuItem);


                    // Both commands share one command set; only the numeric id separates them.
                    CommandID addTargetCmdId = new CommandID(GuidList.guidTargetViewCmdSet, (int)PkgCmdIDList.cmdidAddTarget);
                    MenuCommand addTargetCmdItem = new MenuCommand(new EventHandler(this.AddTargetWizard), addTargetCmdId);
                    mcs.AddCommand(addTargetCmdItem);
                }

                // Pattern ".*" matches every tool name, so the kit-mode hook is offered each tool
                // that connects, not just certain kinds.
                Teltarex.VsIde.AvrStudio.Services.TargetService.StudioInterface.singleton.RegisterToolConnectHandler(@".*", new KitModeToolHook(global::ObvaFen.Utilities.Shell.ShellServices.DTE()));
        }
		#endregion

    }

    
    /// <summary>
    /// Command ids must equal the values declared for these commands in the .vsct file, or the
    /// handlers never fire.
    /// </summary>
    internal static class PkgCmdIDList {
        public const uint cmdidTargets = 0x101;

        public const uint cmdidAddTarget = 0x666;
    };
}       
