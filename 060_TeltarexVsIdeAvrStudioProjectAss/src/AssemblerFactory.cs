namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    using System;
    using System.Runtime.InteropServices;

    using Teltarex.VsIde.AvrStudio.Project.Management;
    using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;

    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Project;
    using Microsoft.VisualStudio.Shell;

    using IServiceProvider = System.IServiceProvider;

    /// <summary>
    ///  Contains the code to create an assembler project based on the Managed Package Framework (MPF)
    /// </summary>
    [Guid("18226A42-8477-4023-8AD2-40C49DA407C9")]
    public class AssemblerFactory : ProjectFactoryEx
    {
        #region fields

        /// <summary>
        /// Package for AssemblerFactory.
        /// </summary>
        private AssemblerPackage package;

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblerFactory" /> class.
        /// </summary>
        /// <param name="package">
        /// The package.
        /// </param>
        public AssemblerFactory(AssemblerPackage package)
            : base(package)
        {
            this.package = package;
        }
        #endregion

        #region method implementation

        /// <summary>
        /// Creates the MPF AssemblerNode. 
        /// </summary>
        /// <returns>The newly created ProjectNode.</returns>
        protected override ProjectNode CreateProject()
        {
            var project = new AssemblerNode(this.package);
            // The node has to be sited with the package's OLE service provider before it is
            // returned, because the framework queries services through the site right after
            // creation.
            project.SetSite((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)((IServiceProvider)this.package).GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)));

            return project;
        }
        #endregion
    }
}
