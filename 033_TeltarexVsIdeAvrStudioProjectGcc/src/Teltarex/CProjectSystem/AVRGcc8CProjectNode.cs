/*
 * Pairs a factory with a project node for C projects, in the same way as the C++ pair. The factory
 * creates a CProjectNode sited with the OLE service provider from its package. The node reports
 * type "C" and the C factory GUID, and sets Language to "C" only when it is empty.
 */
using System;
using System.Runtime.InteropServices;
using Teltarex.VsIde.AvrStudio.Project.Gcc;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;

namespace Teltarex.CProjectSystem
{
    [Guid("54F91283-7BC4-4236-8FF9-10F437C3AD48")]
    public class CProjectFactory : ProjectFactoryEx
    {
        private ProjectPackage package;

        public CProjectFactory(ProjectPackage package) 
            : base(package)
        {
            this.package = package;
        }

        protected override ProjectNode CreateProject()
        {
            var project = new CProjectNode();
            project.SetSite((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)((System.IServiceProvider)package).GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)));
            return project;
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class CProjectNode : AvrGCCNode
    {
        public CProjectNode()
        {
        }

        #region AvrGCCnode overrides

        /// <summary>
        /// Sealed overrides keep these values fixed for any subclass.
        /// </summary>
        public sealed override Guid ProjectGuid
        {
            get { return GuidList.guidCProjectFactory; }
        }

        public sealed override string ProjectType
        {
            get
            {
                return "C";
            }
        }

        /// <summary>
        /// An existing Language value, even "C++", is never overwritten.
        /// </summary>
        public sealed override void AddLanguageProperty()
        {
            if (string.IsNullOrEmpty(this.GetProjectProperty("Language")))
            {
                this.SetProjectProperty("Language", "C");
            }
        }

        #endregion
    }
}
