using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.ComponentModel.Design;
using System.Linq;

using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSHelp;

using ObvaFen.Services;
using ObvaFen.Utilities.Shell;
using ObvaFen.Framework;

using Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo;
using InstalledComponent = Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.InstalledComponentInfo;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.AvrStudio.Branding.HelpAbout
{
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
    // This attribute tells the PkgDef creation utility (CreatePkgDef.exe) that this class is
    // a package.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\9.0")]
    // This attribute is used to register the information needed to show this package
    // in the Help-About dialog box of Visual Studio
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID =400)]
    // In order be loaded inside Visual Studio in a machine that has not the VS SDK
    // installed, package needs to have a valid load key (it can be requested at 
    // http://msdn.microsoft.com/vstudio/extend/). This attributes tells the shell that this 
    // package has a load key embedded in its resources.
    [ProvideLoadKey("Standard", "1.0", "AVR Studio Help About", "Teltarex Corporation", 104)]
    // This attribute is needed to let the shell know that this package exposes some menus.
    [ProvideMenuResource(1000, 1)]
    //to be loaded when shell starts
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    [Guid("2b78c895-5b97-4cfe-a33c-1448b2fe89f9")]
    public sealed class HelpAboutPackage : Package
    {
        /// <summary>
        /// Content type name whose enabled locations mark an extension as carrying a studio-version
        /// file listing its bundled components.
        /// </summary>
        private const string ContentType = "studio-version";
        /// <summary>
        /// Extensions with this header name are left out of the About dialog's component list.
        /// </summary>
        private const string OnlineGallery = "Norvador Gallery";
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public HelpAboutPackage()
        {
            Trace.WriteLine(string.Format("Entering constructor for help about {0}", this.ToString()));
        }

        /// <summary>
        /// Registers one component entry per installed extension that targets this product at its
        /// current version. The registrar keys entries by name, so calling this on every About
        /// click replaces entries instead of duplicating them.
        /// </summary>
        private static void RegisterInstalledComponents()
        {
            var extensionManager = (IVsExtensionManager)GetGlobalService(typeof(SVsExtensionManager));
            var allInstalledExtensions = extensionManager.GetInstalledExtensions();
            var dte = ShellServices.DTE();
            
            // Fetched once, outside the loop, and handed to each component so it can tell whether
            // its own studio-version file is among the enabled ones.
            var studioVersionLocations = extensionManager.GetEnabledExtensionContentLocations(ContentType);
                foreach (var installedExtension in allInstalledExtensions)
                {
                    // Targets can be null for some extensions, so they are checked before calling
                    // Any.
                    if (installedExtension.Targets != null)
                    {
                        // Both the identifier and the version range must match; an extension built
                        // for another product or version is skipped.
                        if (installedExtension.Targets.Any(target => target.Identifier.Equals(Utils.Branding.ProductName) && target.VersionRange.Contains(Utils.Branding.Version)))
                        {
                            if (installedExtension.Header.Name != OnlineGallery)
                            {
                                InstalledComponentInfoRegistrar.Register(new InstalledComponent(installedExtension, studioVersionLocations));
							}
                        }
                    }
                }
        }
        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            // Reports to the status service before base.Initialize so the start of initialization
            // is logged even if later steps fail.
            ATServiceProvider.StatusService.ReportInformation(string.Format("Initializing help package {0}", this.ToString()));

            base.Initialize();

            // Add our command handlers for menu (commands must exist in the .vsct file)
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            // Without the menu command service no commands are added, and the About and View Help
            // items do nothing.
            if (null != mcs)
            {
                // Create the command for the help item.
			    CommandID helpMenuCommandID = new CommandID(GuidList.guidHelpAboutCmdSet, (int)PkgCmdIDList.cmdidHelpAbout);
			    MenuCommand helpMenuItem = new MenuCommand(new EventHandler(MenuItemCallback), helpMenuCommandID);
			    mcs.AddCommand( helpMenuItem );
                // Create the command for the View Help item
                CommandID viewHelpCmdID = new CommandID(GuidList.guidHelpAboutCmdSet, PkgCmdIDList.cmdidViewHelp);
                MenuCommand viewHelpCmd = new MenuCommand(new EventHandler(ViewHelpClicked), viewHelpCmdID);
                mcs.AddCommand(viewHelpCmd);
            }
        }

        /// <summary>
        /// This function is the callback used to execute a command when the a menu item is clicked.
        /// See the Initialize method to see how the menu item is associated to this function using
        /// the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        private void MenuItemCallback(object sender, EventArgs e)
        {
            // Components are registered just before the dialog opens so extensions installed or
            // enabled since startup are included.
            RegisterInstalledComponents();
			(new AboutDialog()).ShowModal();
        }

        private void ViewHelpClicked(object sender, EventArgs e)
        {
            // The help service can be missing, so the null check keeps View Help from throwing.
            var helpService = (Help)(GetGlobalService(typeof(SVsHelp)));

            if (helpService != null)
            {
                helpService.DisplayTopicFromF1Keyword("vs.startpage");
            }
        }
    }
}
