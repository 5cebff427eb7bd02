// Stand-in for the managed project framework (outside code, not served by any registry):
// the package that hosts a project type, and the factory that makes its project nodes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public abstract class ProjectPackage : Package
    {
        private readonly List<SolutionListener> solutionListeners = new List<SolutionListener>();

        /// <summary>The solution listeners the package keeps for its lifetime.</summary>
        public IList<SolutionListener> SolutionListeners
        {
            get { return solutionListeners; }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Only the project-events listener is registered here; the framework's package also
            // adds listeners for project references, project open and build dependencies.
            var listener = new SolutionListenerForProjectEvents(this);
            solutionListeners.Add(listener);
            listener.Init();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (SolutionListener listener in solutionListeners)
                {
                    listener.Dispose();
                }
                solutionListeners.Clear();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>Makes the project node of a project file for the shell.</summary>
    public abstract class ProjectFactory : IVsProjectFactory
    {
        private readonly Package package;

        protected ProjectFactory(Package package)
        {
            this.package = package;
        }

        protected Package Package
        {
            get { return package; }
        }

        protected abstract ProjectNode CreateProject();

        /// <summary>Makes the node, loads the file into it and hands out its IUnknown.</summary>
        protected virtual void CreateProject(string fileName, string location, string name, uint flags, ref Guid projectGuid, out IntPtr project, out int canceled)
        {
            project = IntPtr.Zero;
            canceled = 0;
            ProjectNode node = CreateProject();
            node.Package = package as ProjectPackage;
            if (node.Package != null)
            {
                foreach (SolutionListener listener in node.Package.SolutionListeners)
                {
                    if (listener is IProjectEvents)
                    {
                        node.ProjectEventsProvider = (IProjectEvents)listener;
                    }
                }
            }
            node.Load(fileName, location, name, flags, ref projectGuid, out canceled);
            if (canceled == 0)
            {
                project = Marshal.GetIUnknownForObject(node);
            }
        }

        public virtual int CanCreateProject(string fileName, uint flags, out int canCreate)
        {
            canCreate = File.Exists(fileName) ? 1 : 0;
            return VSConstants.S_OK;
        }

        int IVsProjectFactory.CreateProject(string fileName, string location, string name, uint flags, ref Guid iidProject, out IntPtr project, out int canceled)
        {
            CreateProject(fileName, location, name, flags, ref iidProject, out project, out canceled);
            return VSConstants.S_OK;
        }

        public virtual int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider site)
        {
            // The site is ignored in this stub; the framework's factory keeps it as its service
            // provider.
            return VSConstants.S_OK;
        }

        public virtual int Close()
        {
            return VSConstants.S_OK;
        }

    }
}
