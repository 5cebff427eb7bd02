namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
	using System;
	using System.Runtime.InteropServices;

    using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Services;
    using global::ObvaFen.Utilities;
    using global::ObvaFen.Utilities.Resources;
    using Teltarex.VsIde.AvrStudio.Project.Management;
	using Teltarex.VsIde.AvrStudio.Project.Services;

	using Microsoft.VisualStudio.Project;
	using Microsoft.VisualStudio.Shell;


	/// <summary>
	/// AvrGccFactory - Microsoft.VisualStudio.Project implementation for creating source code handling projects
	/// </summary>
	[Guid(GuidList.GuidAvrGccFactoryString)] // This guid must match that used in AvrGCCVSIntegration
	internal class AvrGccFactory : ProjectBaseEx.ProjectFactoryEx
	{
		private readonly AvrGccPackage _package;

		/// <summary>
		/// The package is kept because the project's site is taken from it.
		/// </summary>
		public AvrGccFactory(AvrGccPackage package) : base(package)
		{
			this._package = package;
		}

		/// <summary>
		/// Used by the base class PackageBase to create new instances of the project.
		/// </summary>
		/// <returns>A new AVRGCCProject object.</returns>
		protected override ProjectNode CreateProject()
		{
			// The new project must be sited with the package's OLE service provider before it is
			// returned to the base factory.
			AvrGCCNode project = new AvrGCCNode();
			project.SetSite((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)((System.IServiceProvider)this._package).GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)));

            return project;
		}
	}
}
