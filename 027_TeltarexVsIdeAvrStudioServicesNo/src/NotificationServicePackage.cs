using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations;
using Teltarex.VsIde.AvrStudio.Services.NotificationService.Interfaces;

namespace Teltarex.VsIde.AvrStudio.Services.NotificationService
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
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)] // Info on this package for Help/About
    [ProvideService(typeof(SNotificationService))]
    [Guid(GuidList.guidNotificationServicePkgString)]
    public sealed class NotificationServicePackage : Package
    {
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public NotificationServicePackage()
        {
        }

        /// <summary>
        /// Nothing is set up here; the notification manager is built in the static constructor of
        /// NotificationService, not when the package is sited.
        /// </summary>
        protected override void Initialize()
        {
            // The base call must stay, since it does the MPF setup of the package's services and
            // registration with the shell.
            base.Initialize();
            ((IServiceContainer)this).AddService(typeof(SNotificationService), (c, t) => new Implementations.NotificationService(), true);
        }
    }
}
