namespace ToolchainProvider
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.StudioEvents;
    using Microsoft.VisualStudio.Shell;

    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)] // Info on this package for Help/About
    [ProvideMenuResource(1000, 1)]
    [Guid("44caabd0-f67b-46b7-af4d-6b9f9b080f98")]
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")] // Load immediately
    public sealed class AvrStudioToolchainExtensionPackage : Package
    {
        /// <summary>
        /// A way to use services provided by VS
        /// </summary>
        private OleMenuCommandService menuCommandService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AvrStudioToolchainExtensionPackage"/> class.
        /// Constructor.
        /// </summary>
        public AvrStudioToolchainExtensionPackage()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }

        /// <summary>
        ///     Initializes the package and subscribes to the studio events.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));

            // The base initialization runs first so that package services are ready before events
            // are subscribed.
            base.Initialize();

            // Subscribing to the project open event
            StudioEvents.Instance.SubscribeToOpenEvent();
        }
    }
}
