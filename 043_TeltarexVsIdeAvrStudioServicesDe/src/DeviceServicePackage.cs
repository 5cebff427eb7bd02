using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
	using System;
	using System.Diagnostics;
	using System.Globalization;
	using System.ComponentModel.Design;
	using global::ObvaFen.Services;
	using global::ObvaFen.Services.Device;

	/// <summary>
	/// This is the class that implements the package exposed by this assembly.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <br/>The minimum requirement for a class to be considered a valid package for Visual Studio
	/// is to implement the IVsPackage interface and register itself with the shell.
	/// This package uses the helper classes defined inside the Managed Package Framework (MPF) to do it:
	/// it derives from the Package class that provides the implementation of the IVsPackage interface
	/// and uses the registration attributes defined in the framework to register itself and its
	/// components with the shell.
	/// </para>
	/// <para>
	/// <br/>To use option pages with the package, we must
	/// <br/>A) inherit from DialogPage and implement desired properties, marked with the CategoryAttribute and DescriptionAttribute attributes,
	/// <br/>B) register the class with a [ProvideOptionPage(type, categoryName, pageName, 0, 0, supportsAutomation)] attribute on top of the package class,
	/// <br/>C) and define a GUID for the options page class.
	/// </para>
	/// <para>
	/// You can override main methods on package e.g. Initialize, IOleServiceProvider.QueryService,
	/// IVsShellPropertyEvents.OnShellPropertyChange etc. For the full list look at
	/// http://msdn.microsoft.com/en-US/library/bb166484.aspx
	/// </para>
	///	</remarks>
	// This attribute is required, otherwise a managed package with local resources wont built
	[PackageRegistration(UseManagedResourcesOnly = true)]
	// This attribute is used to register the informations needed to show the this package
	// in the Help/About dialog of Visual Studio.
	[InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
	[ProvideLoadKeyAttribute("Standard", "1.0", "AVR Studio Device Service", "Teltarex Corporation", 104)]
	// It describes where the packages pane should be stored in registry.
	[DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\9.0")]
	// In order to be loaded inside Visual Studio, a package must be marked as "auto load".
	[ProvideAutoLoad(UIContextGuids80.NoSolution)]
	// This informs VS that you will be later offering a Tools -> Options menu item.
	[ProvideOptionPage(typeof(DeviceServiceOptions),
	"Device and Tool libraries", "Devices",
	113 /*Category name resource ID*/,
	114 /*Page name resource ID*/,
	true)]
	// This informs VS that your pacakge provide a service.
	// Usually you're required to do so a service is offered.
	[ProvideServiceAttribute(typeof(SDeviceInfoService))]
	[Guid(GuidList.guidDeviceServicePkgString)]
	public sealed class DeviceServicePackage : Package
	{
		/// <summary>
		/// The service is added in the constructor, before siting, and is built by CreateService
		/// only on its first request. Passing true promotes it, so other packages can request
		/// SDeviceInfoService too.
		/// </summary>
		public DeviceServicePackage()
		{
			Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", ToString()));
			((IServiceContainer)this).AddService(typeof(SDeviceInfoService),
												 CreateService,
												 true);
		}

		private object CreateService(IServiceContainer container, Type serviceType)
		{
			// The callback only serves this package's own container. A request from any other
			// container gets null.
			if (container != this)
			{
				Trace.WriteLine("ServicesPackage.CreateService called from an unexpected service container.");
				return null;
			}

			if (typeof(SDeviceInfoService) == serviceType)
			{
				// Options may be null here when the page cannot be loaded, so DeviceInfoService
				// has to accept a missing options object.
				return new DeviceInfoService(this, DeviceServiceOptions);
			}
			Trace.WriteLine("ServicesPackage.CreateService called for an unknown service type.");
			return null;
		}

		public DeviceServiceOptions DeviceServiceOptions
		{
			get
			{
				// Any failure to load the dialog page becomes null instead of an exception, so
				// callers must check for null.
				try
				{
					return (DeviceServiceOptions)GetDialogPage(typeof(DeviceServiceOptions));
				}
				catch (Exception)
				{
					return null;
				}
			}
		}
		/////////////////////////////////////////////////////////////////////////////
		// Overriden Package Implementation

		#region Package Members

		/// <summary>
		/// Initialization of the package; this method is called right after the package is sited, so this is the place
		/// where you can put all the initialization code that rely on services provided by VisualStudio.
		/// </summary>
		protected override void Initialize()
		{
			Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", ToString()));
			// The base call finishes the framework setup for the package, including offering its
			// promoted services to the shell, so it must not be removed.
			base.Initialize();
		}

		#endregion

	}
}
