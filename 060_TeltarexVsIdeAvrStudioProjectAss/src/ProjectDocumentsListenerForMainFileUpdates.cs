/*
 * Watches file renames reported to it. When the renamed file is this project's entry file, it
 * points EntryFile at the new location through AssemblerNode.SetEntryFile.
 */
using System;
using System.IO;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    /// <summary>
    /// This class listens for project objects updates.
    /// </summary>
    internal class ProjectDocumentsListenerForMainFileUpdates : ProjectDocumentsListener
    {
        #region Fields
        private AssemblerNode project;
        #endregion

        #region Constructor

        public ProjectDocumentsListenerForMainFileUpdates(ServiceProvider serviceProvider, AssemblerNode project)
            : base(serviceProvider)
        {
            this.project = project;
        }
        #endregion

        /// <summary>
        /// Handle RenameFile event. If the entry point item was being renamed
        /// set the EntryFile property on the project using the file name.
        /// </summary>
        public override int OnAfterRenameFiles(int cProjects, int cFiles, IVsProject[] projects, int[] firstIndices, string[] oldFileNames, string[] newFileNames, VSRENAMEFILEFLAGS[] flags)
        {
            string entryPoint = project.GetProjectProperty(AssemblerProjectFileConstants.EntryFile, true);
            // The stored entry file is combined with the project file's directory; if the stored
            // value is already rooted, Path.Combine returns it unchanged.
            string entryPointAbsolutePath = Path.Combine(Path.GetDirectoryName(project.BaseURI.Uri.LocalPath), entryPoint);
            int i = 0;
            int iProject = 0;
            foreach (string oldItemPath in oldFileNames)
            {
                // firstIndices holds the first file index of each project. Example: with two
                // projects and firstIndices {0, 3}, files 0 to 2 belong to project 0 and files
                // from 3 onward to project 1.
                while (iProject + 1 < cProjects && firstIndices[iProject + 1] <= i)
                    iProject++;
                // Handle case sensitivity by using CompareString
                if (Utilities.IsSameComObject(projects[iProject], project) &&
                    NativeMethods.IsSamePath(oldItemPath, entryPointAbsolutePath))
                {
                    string newItemPath = newFileNames[i];
                    // The node is looked up by its new path; if it is not an AssemblerFileNode,
                    // the handler throws instead of returning an error code.
                    AssemblerFileNode fileNode = this.project.FindChild(newItemPath) as AssemblerFileNode;
                    if (fileNode == null)
                        throw new InvalidOperationException("Could not find the AssemblerFileNode object");
                    project.SetEntryFile(fileNode.GetRelativePath());
                    // Only the first matching rename is handled.
                    break;
                }

                i++;
            }
            return VSConstants.S_OK;
        }
    }
}
