/*
 * Pairs a factory with a project node for C++ projects. The factory creates a CPPProjectNode and
 * sites it with the OLE service provider obtained from its package. The node fixes the project
 * type, the GUID and a default Language property; the overrides are sealed, so subclasses cannot
 * change them.
 */
using System;
using System.Runtime.InteropServices;
using Teltarex.VsIde.AvrStudio.Project.Gcc;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;

namespace Teltarex.CPPProjectSystem
{

    [Guid("E66E83B9-2572-4076-B26E-6BE79FF3018A")]
    public class CPPProjectFactory : ProjectFactoryEx
    {
        private ProjectPackage package;

        public CPPProjectFactory(ProjectPackage package) : base(package)
        {
            this.package = package;
        }

        protected override ProjectNode CreateProject()
        {
            var project = new CPPProjectNode();
            // The package is cast to System.IServiceProvider to obtain the OLE provider type that
            // SetSite takes.
            project.SetSite((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)((System.IServiceProvider)this.package).GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)));
            return project;
        }
    }

    [ComVisible(true)]
    public class CPPProjectNode : AvrGCCNode
    {
        public CPPProjectNode()
            : base()
        {
        }

        #region AvrGCCNode Overrides

        public sealed override string ProjectType
        {
            get
            {
                return "C++";
            }
        }

        public sealed override Guid ProjectGuid
        {
            get
            {
                return GuidList.guidCPPProjectFactory;
            }
        }

        /// <summary>
        /// Writes "C++" only when Language is null or empty, so an existing value is kept.
        /// </summary>
        public sealed override void AddLanguageProperty()
        {
            if (string.IsNullOrEmpty(GetProjectProperty("Language")))
            {
                SetProjectProperty("Language", "C++");
            }
        }

        #endregion    
    } 
}
