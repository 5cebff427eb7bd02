/*
 * Reference container that accepts only project references and builds the Ex variants of project,
 * assembly and COM reference nodes for the project manager. Assembly reference creation swallows a
 * fixed set of load-related exceptions, writes their message to the trace output and returns null
 * instead of a node.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    using System;
    using System.Runtime.InteropServices;
    using System.Diagnostics;
    using System.IO;
    using System.Security;

    using Microsoft.VisualStudio.Project;
    using Microsoft.VisualStudio.Shell.Interop;

    [ComVisible(true)]
    [CLSCompliant(false)]
    public class ReferenceContainerNodeEx : ReferenceContainerNode
    {
        public ReferenceContainerNodeEx(ProjectNode root) : base(root)
        {
        }

        protected override string[] SupportedReferenceTypes
        {
            get
            {
                // Only ProjectFileConstants.ProjectReference is listed, so no other reference kind
                // is reported as supported.
                return new string[1] { ProjectFileConstants.ProjectReference };
            }
        }

        protected override ProjectReferenceNode CreateProjectReferenceNode(ProjectElement element)
        {
            // Project references read from the project file become ProjectReferenceNodeEx, which
            // hides one command and clears metadata on removal.
            return new ProjectReferenceNodeEx(this.ProjectMgr, element);
        }

        protected override ProjectReferenceNode CreateProjectReferenceNode(VSCOMPONENTSELECTORDATA selectorData)
        {
            // The title, file and project reference text from the component selector become the
            // referenced project name, path and project reference.
            return new ProjectReferenceNodeEx(this.ProjectMgr, selectorData.bstrTitle, selectorData.bstrFile, selectorData.bstrProjRef);
        }

        protected override AssemblyReferenceNode CreateAssemblyReferenceNode(ProjectElement element)
        {
            AssemblyReferenceNode node = null;
            // ArgumentNullException, FileNotFoundException, BadImageFormatException,
            // FileLoadException and SecurityException are caught, and a caught one leaves node
            // null; any other exception still propagates.
            try
            {
                node = new AssemblyReferenceNodeEx(this.ProjectMgr, element);
            }
            catch (ArgumentNullException e)
            {
                Trace.WriteLine("Exception : " + e.Message);
            }
            catch (FileNotFoundException e)
            {
                Trace.WriteLine("Exception : " + e.Message);
            }
            catch (BadImageFormatException e)
            {
                Trace.WriteLine("Exception : " + e.Message);
            }
            catch (FileLoadException e)
            {
                Trace.WriteLine("Exception : " + e.Message);
            }
            catch (SecurityException e)
            {
                Trace.WriteLine("Exception : " + e.Message);
            }

            // Callers get null when construction failed with one of the caught exceptions.
            return node;
        }

        protected override AssemblyReferenceNode CreateAssemblyReferenceNode(string fileName)
        {
            AssemblyReferenceNode node = null;
            // Same exception handling as the ProjectElement overload, for a reference given by
            // file name.
            try
            {
                node = new AssemblyReferenceNodeEx(this.ProjectMgr, fileName);
            }
            catch (ArgumentNullException e)
            {
                Trace.WriteLine("Exception : " + e.Message);
            }
            catch (FileNotFoundException e)
            {
                Trace.WriteLine("Exception : " + e.Message);
            }
            catch (BadImageFormatException e)
            {
                Trace.WriteLine("Exception : " + e.Message);
            }
            catch (FileLoadException e)
            {
                Trace.WriteLine("Exception : " + e.Message);
            }
            catch (SecurityException e)
            {
                Trace.WriteLine("Exception : " + e.Message);
            }

            return node;
        }

        protected override ComReferenceNode CreateComReferenceNode(ProjectElement reference)
        {
            return new ComReferenceNodeEx(this.ProjectMgr, reference);
        }

        protected override ComReferenceNode CreateComReferenceNode(VSCOMPONENTSELECTORDATA selectorData, string wrapperTool = null)
        {
            // The wrapperTool argument is not forwarded; a null wrapper tool is always passed.
            return new ComReferenceNodeEx(this.ProjectMgr, selectorData, (string)null);
        }
    }
}
