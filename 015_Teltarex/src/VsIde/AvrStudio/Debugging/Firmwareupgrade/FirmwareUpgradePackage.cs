using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Services;
using System.Windows;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Utils.Windows;


namespace Teltarex.VsIde.AvrStudio.Debugging.Firmwareupgrade
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell. These attributes tell the pkgdef creation
    /// utility what data to put into .pkgdef file.
    ///
    /// To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; in .vsixmanifest file.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)] // Info on this package for Help/About
    [Guid(GuidList.guidFirmwareUpgradePkgString)]
    public sealed class FirmwareUpgradePackage : Package
    {
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require
        /// any Visual Studio service because at this point the package object is created but
        /// not sited yet inside Visual Studio environment. The place to do all the other
        /// initialization is the Initialize method.
        /// </summary>
        public FirmwareUpgradePackage()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this));
        }

        /////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this));
            // Base initialization sites the package; code using IDE services belongs after this
            // call.
            base.Initialize();
        }

        /// <summary>
        /// Builds the dialog and shows it modally over the main IDE window; the call returns only
        /// after the dialog is closed.
        /// </summary>
        public static void ShowUpgradeDialog(KnownTool tool, bool bootmode, bool allowMultipleUpgrades = false)
        {
            FirmwareUpgradeWindow window = new FirmwareUpgradeWindow(tool, bootmode, allowMultipleUpgrades);
            // Owner must be set before ShowModal so CenterOwner startup placement and modality
            // apply to the IDE window.
            window.SetDteMainWindowAsOwner();
            window.ShowModal();
        }
    }
}
