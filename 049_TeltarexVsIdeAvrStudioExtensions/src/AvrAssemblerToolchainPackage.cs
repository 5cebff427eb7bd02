using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Globalization;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler
{
	/// <summary>
	/// This is the class that implements the package exposed by this project.
	/// </summary>
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)] // Info on this package for Help/About
	[Guid(GuidList.GuidAvrAssemblerToolchainPkgString)]
	[ProvideAutoLoad(UIContextGuids80.NoSolution)]
	public sealed class AvrAssemblerToolchainPackage : Microsoft.VisualStudio.Shell.Package
	{
		/// <summary>
		/// Stays null when the status report service is not registered.
		/// </summary>
		private IStatusReportService _statusReporter = null;

		/// <summary>
		/// Runs before the shell has sited the package, so no services are requested here.
		/// </summary>
		public AvrAssemblerToolchainPackage()
		{
			Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
		}

		/// <summary>
		/// Services are fetched only after base.Initialize, once the package is sited.
		/// </summary>
		protected override void Initialize()
		{
			Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
			// Must run first; the base class sets up the service provider the next lookup relies
			// on.
			base.Initialize();
			// Service to write status messages to the status bar
			_statusReporter = GetGlobalService(typeof(global::ObvaFen.Services.SStatusReportService)) as IStatusReportService;
		}
	}
}
