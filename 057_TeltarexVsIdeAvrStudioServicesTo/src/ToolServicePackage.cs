using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using ObvaFen.Services;
using ObvaFen.Services.Tool;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Services.ToolService
{
	/// <summary>
    /// This attribute tells the PkgDef creation utility (CreatePkgDef.exe) that this class is a VSPackage.
    /// </summary>
	// This attribute is used to register the information needed to show this package
    // in the Help/About dialog of Visual Studio.
	[InstalledProductRegistration(
		"#110", // This attribute is used to register the informations needed to show the package in the Help/About dialog of Visual Studio.
		"#112",
		"1.0",
		IconResourceID = 400)]
	// This attribute create the load key resource inside the PkgDef file, this 
	// attribute defines data for Help/About dialog, it needs to be in the correct sequence, because otherwise it gets added as cultureinfo
	[ProvideLoadKey("Standard", "1.0", "AVR Studio Tool Service", "Teltarex Corporation", 104)]
	[ProvideOptionPage(typeof(ToolServiceOptions), "Device and Tool libraries", "Tools", 113, 114, true)]
	// This attribute is needed to let the shell know that this package exposes some services.
	[ProvideService(typeof(SToolService))]
	[Guid("ad6d263d-0182-455b-a746-32a8d3a1da72")]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public sealed class ToolServicePackage : Package
	{
		#region Package Members

		public ToolServicePackage()
		{
			System.Diagnostics.Trace.WriteLine("Entering constructor for: " + ToString());

			// Passing true promotes the service to the shell's global service provider, so other
			// packages can obtain SToolService.
			var serviceContainer = ((IServiceContainer)this);
			ServiceCreatorCallback callback = CreateService;
			serviceContainer.AddService(typeof(SToolService), callback, true);
		}

		private object CreateService(IServiceContainer container, Type serviceType)
		{
			// Only requests routed through this package's own container are served.
			if (container != this)
			{
				ATServiceProvider.StatusService.ReportStatus(new Status(41000, StatusSeverity.Warning, "ServicesPackage.CreateService called from an unexpected service container."));
				return null;
			}

			if (typeof(SToolService) == serviceType)
			{
				// Every request returns the same singleton. The options given here matter only if
				// this call creates it.
				return ToolInfoService.GetToolServiceSingleton(ToolServiceOptions);
			}
			else
			{
				ATServiceProvider.StatusService.ReportStatus(new Status(41000, StatusSeverity.Warning, "ServicesPackage.CreateService called for an unknown service type."));
				return null;
			}
		}
		
		public ToolServiceOptions ToolServiceOptions
		{
			
			get
			{
				try
				{
					// Any failure getting the page yields null. The service then skips the
					// configured path and falls back to the shortcut or installation directory.
					return (ToolServiceOptions)GetDialogPage(typeof(ToolServiceOptions));
				}
				catch (Exception)
				{
					return null;
				}
			}
		}



		/// <summary>
		/// Initialization of the package; this method is called right after the package is sited, so this is the ideal place where you can put all the initialization code that rely on services provided by VisualStudio.
		/// </summary>
		protected override void Initialize()
		{
			System.Diagnostics.Trace.WriteLine("Initializing " + ToString());
		   
			base.Initialize();
		}

		#endregion
	}
}
