namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC
{
    using global::ObvaFen.Services;
    using Microsoft.VisualStudio.Shell;
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.InteropServices;

    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    /// <remarks>
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of
    /// the IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </remarks>
    // This attribute tells the PkgDef creation utility (CreatePkgDef.exe) that this class is
    // a package.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // This attribute is used to register the information needed to show this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [Guid("a3796ad3-98fe-4e60-bd15-57100d343560")]
    public sealed class AvrGccToolchainProviderPackage : Package
    {
        /// <summary>
        /// StatusReporter to output events into message window.
        /// </summary>
        private IStatusReportService _statusReporter;

        /// <summary>
        /// Initializes a new instance of the <see cref="AvrGccToolchainProviderPackage"/> class.
        /// </summary>
        public AvrGccToolchainProviderPackage()
        {
            // Runs when the shell creates the package, before Initialize. Only a trace line is
            // written here, because shell services are not requested until Initialize.
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }

        /////////////////////////////////////////////////////////////////////////////
        // Overriden Package Implementation
        #region Package Members

        /// <summary>
        /// Initialization of the package.
        /// </summary>
        protected override void Initialize()
        {
            // The trace line comes before base.Initialize so that it still appears if base
            // initialization throws.
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            // base.Initialize must run first so the package is sited before any global service is
            // requested.
            base.Initialize();

            // Set status reporter
            _statusReporter = GetGlobalService(typeof(SStatusReportService)) as IStatusReportService;
        }

        #endregion
    }
}
