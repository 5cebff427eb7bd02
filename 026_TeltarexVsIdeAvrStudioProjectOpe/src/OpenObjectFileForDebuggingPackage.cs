using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Teltarex.VsIde.AvrStudio.Project.Management;
using ObvaFen.Services;
using ObvaFen.Utilities.Shell;
using EnvDTE;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects;
using System.Diagnostics;

using System.Globalization;


namespace Teltarex.VsIde.AvrStudio.Project.OpenObjectFileForDebugging
{
    // This attribute tells the registration utility (regpkg.exe) that this class needs
    // to be registered as package.
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    /// <remarks>
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </remarks>
    [PackageRegistrationAttribute(UseManagedResourcesOnly = true)]
    // A Visual Studio component can be registered under different regitry roots; for instance
    // when you debug your package you want to register it in the experimental hive. This
    // attribute specifies the registry root to use if no one is provided to regpkg.exe with
    // the /root switch.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideMenuResourceAttribute("Menus.ctmenu", 1)]
    // This attribute is needed to let the shell know that this package exposes some menus.
    [Guid(GuidList.guidOpenObjectFileForDebuggingPkgString)]
    // This is the GUID of the class that implements the package. It is used by the
    // /ResetSkipPkgs option of the VSUseEnv.exe utility. This option is useful only when
    // you debug packages and want to be sure that all packages are properly sited when
    // your package is loaded.
    [ProvideAutomationObject("AVRStudio.AutoObjProjectCreator")]
    // This attribute registers this package with the shell as exposing an automation object 
    // whose name is passed as parameter.
    // When getting an instance of this automation object the shell call this package's GetAutomationObject
    // method to find out the concrete automation object to be exposed.

    public sealed class OpenObjectFileForDebuggingPackage : Package
    {
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public OpenObjectFileForDebuggingPackage()
        {
            // Constructor runs before the package is sited, so only work that needs no shell
            // service belongs here.
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }



        /////////////////////////////////////////////////////////////////////////////
        // Overriden Package Implementation

        #region Package Members
        private EnvDTE.DTE _dte; //For setting the status of the menu, which depends upon the state of the debugger
        /// <summary>
        /// Kept as a field so the command service stays reachable for the package's lifetime.
        /// </summary>
        OleMenuCommandService mcs;
        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that relies on services provided by Visual Studio.
        /// </summary>
        protected override void Initialize()
        {
            
            Trace.WriteLine (string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            //Copied fom Package.Initialize
            //This will make sure that the ServiceProvider is functioning after this package is sited
            base.Initialize();
            // May be null when the service is unavailable; then no command is added and no DTE is
            // fetched, leaving _dte null.
            mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                CommandID menuCommandID;
                // The command id must equal the one declared in the command table for this command
                // set.
                menuCommandID = new CommandID(GuidList.guidOpenObjectFileForDebuggingCmdSet, (int)PkgCmdIDList.cmdidOpenObjFileForDebugging);
                OleMenuCommand menuCommandOpenObjFileForDebugging = new OleMenuCommand(new EventHandler(OnOpenObjectFileForDebuggingMenuItemCallback), menuCommandID);

                //Enable the menu command only if the Debugger is in break mode
                menuCommandOpenObjFileForDebugging.BeforeQueryStatus += new EventHandler(menuItem_BeforeQueryStatus);

                // The query-status handler is attached before the command is added, so the first
                // status query already sees it.
                mcs.AddCommand(menuCommandOpenObjFileForDebugging);

                //To change the status of the menu
                try
                {
                    // If this fails, _dte stays null while the command remains registered; a
                    // warning is reported rather than failing package load.
                    _dte = ShellServices.DTE();
                }
                catch (Exception e)
                {
                    IStatus status = new Status(15000, StatusSeverity.Warning, "Could not initialize the Status changer for the menu item", e.InnerException);
                    ATServiceProvider.StatusService.ReportStatus(status);
                }
            }
        }
        #endregion

        /// <summary>
        /// This function is hooked up to the "BeforeQueryStatus" event handler of the Menu Item in Initialize() function.
        /// The function enables the Menu Item only if no build is in progress and the debugger is in break mode.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuItem_BeforeQueryStatus(object sender, EventArgs e)
        {
            if (sender is OleMenuCommand)
            {
                // Enabled only when no build is in progress and the debugger is paused; every
                // other state, including design mode and running, disables it.
                if (_dte.Solution.SolutionBuild.BuildState != vsBuildState.vsBuildStateInProgress && _dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
                    (sender as OleMenuCommand).Enabled = true;
                else
                    (sender as OleMenuCommand).Enabled = false;
            }
        }



        /// <summary>
        /// This function is the callback used to execute a command when the corresponding menu item is clicked.
        /// See the Initialize method to see how the menu item is associated to this function using
        /// the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        private static void OnOpenObjectFileForDebuggingMenuItemCallback(object sender, EventArgs e)
        {
            // Unlike the automation path, only the default name and folder are given here, leaving
            // the other creation settings at their defaults and the creator's own dialogs in play.
            try
            {

                String defaultbasefolder = ObjProjectUtilities.GetDefaultBaseFolderForProjectCreation();
                String defaultprojectname = ObjProjectUtilities.GetDefaultProjectNameForProjectCreation();
                
                CreationParameters creationParameters = new CreationParameters
                {
                ProjectName=defaultprojectname,
                ProjectParentFolderLocation = defaultbasefolder,


                };


                ObjProjectsCreator creator = new ObjProjectsCreator(creationParameters);
                creator.CreateObjProject();


            }
            catch (Exception exception)
            {
                IStatus status=new Status(15000, StatusSeverity.Error, exception.Message, exception.InnerException);
                // Title shown with the interactive error so the user knows which command failed.
                status.InteractiveMessageTitle = "Open Object File For Debugging";
                ATServiceProvider.StatusService.ReportStatusInteractive(status);
            }
        }


        #region Automation Object Implementation
        /// <summary>
        /// Gets instance of automation object.
        /// </summary>
        /// <param name="name">Identify the required automation object.</param>
        /// <returns></returns>
        protected override object GetAutomationObject(string name)
        {
            // For VSX the only AO that get created is the one we defined
            // in the registration. Then actually the argument is redundant here.
            if (name == AutoObjFileProjectCreator.AutomationName)
            {
                // A new instance is returned on each request, so callers share no state between
                // calls.
                return new AutoObjFileProjectCreator();
            }

            // Otherwise pass the call to the base class
            return base.GetAutomationObject(name);
        }




        // Declare a class that implements an AO.
        // The automation object has the name (its ProgID) "AVRStudio.AutoObjProjectCreator".
        // This has been associated with a Guid in the registration attribute at the time
        // the package is declared. When the ProgID string of the AO is passed to 
        // the IVsExtensibility.CreateAutomationObject, the MPF will find the associated 
        // guid and call the GetAutomationObject mathod passing the AO interface name 
        // as an argument.
        [ComVisible(true)]
        [ClassInterface(ClassInterfaceType.AutoDual)]
        public class AutoObjFileProjectCreator
        {
            /// <summary>
            /// Must match the name given in ProvideAutomationObject on the package, or
            /// GetAutomationObject falls through to the base class.
            /// </summary>
            public const string AutomationName = "AVRStudio.AutoObjProjectCreator";

            /// <summary>
            /// Method Create : Called by client (Automation Object instantiated)
            /// </summary>
            public AutoObjProjectCreatorEngine Create()
            {
                // Each call yields a fresh engine; the engine holds no state between project
                // creations.
                return new AutoObjProjectCreatorEngine();
            }
        }

        #endregion


    }
}
