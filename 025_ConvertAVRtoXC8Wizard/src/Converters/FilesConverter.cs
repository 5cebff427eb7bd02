/*
 * Replaces the new project's file list with the GCC project's. It removes every Compile and None
 * item from the MSBuild project on the node, adds the GCC compile files, other files and folders,
 * and saves. Nothing happens when the project handle or the GCC project is null.
 */
using System.Collections.Generic;
using System.Linq;
using ConvertAVRtoXC8Wizard.Logger;

namespace ConvertAVRtoXC8Wizard.Converters
{
    using ObvaFen.Services;
    using Teltarex.VsIde.AvrStudio.Project.Management;
    using Microsoft.Build.Evaluation;
    using Microsoft.VisualStudio.Project;
    using System;
    using Toolchain.XC8ToolchainProvider.XC8Common.GCCProject;
    using XMLProjectProvider;

    public class FilesConverter : XC8Converter
    {
        public FilesConverter(Toolchain.XC8ToolchainProvider.XC8Common.GCCProject.IGCCProject gccProject, IProjectHandle projectHandle, AvrProjectNode projectNode, IImportSummaryLogger eventSource = null)
            : base(gccProject, projectHandle, projectNode, eventSource)
        {
        }

        public override void Convert()
        {
            if (ProjectHandle == null || GccObject == null)
            {
                return;
            }
            RemoveFiles();
            AddProjectFiles();
            ProjectNode.SaveProject();
        }

        private void RemoveFiles()
        {
            // ToList takes a snapshot, so items can be removed from BuildProject while the loop
            // walks the list.
            var compileProjectItems = ((ProjectNode)ProjectNode).BuildProject.GetItems("Compile");
            ClearItems(compileProjectItems.ToList());

            var noneProjectItems = ((ProjectNode)ProjectNode).BuildProject.GetItems("None");
            ClearItems(noneProjectItems.ToList());
        }

        private void ClearItems(List<ProjectItem> projectItems)
        {
            foreach (ProjectItem item in projectItems)
            {
                ((ProjectNode)ProjectNode).BuildProject.RemoveItem(item);
            }
        }

        private void AddProjectFiles()
        {
            writeLog(new LogEntry(LogSeverity.Info, "Start: add items to project"));
            AddItems(GccObject.CompileItems, true);
            AddItems(GccObject.NoneItems, false);
            AddFolders(GccObject.FolderItems);
            writeLog(new LogEntry(LogSeverity.Success, "Completed adding items to project"));
        }

        private void AddItems(List<GCCSourceFile> projectItems, bool isCompileItems)
        {
            foreach (var file in projectItems)
            {
                // Every added item, Compile or None, gets SubType compile. Linked files also carry
                // their logical path as Link metadata.
                var metadata = new Dictionary<string, string>() { { "SubType", "compile" } };
                if (file.IsLink)
                {
                    metadata.Add("Link", file.LinkFileLogicalPath);
                    writeLog(new LogEntry(LogSeverity.Info, "Added link to file: "+file.LinkFileLogicalPath));
                }
                if (isCompileItems)
                {
                    ((ProjectNode)ProjectNode).BuildProject.AddItemFast("Compile", file.Include, metadata);
                }
                else
                {
                    ((ProjectNode)ProjectNode).BuildProject.AddItemFast("None", file.Include, metadata);
                }
                // Linked files were already logged above, so each file produces exactly one log
                // line.
                if (!file.IsLink)
                {
                    writeLog(new LogEntry(LogSeverity.Info, "Added file: "+ file.Include));
                }
            }
        }

        /// <summary>
        /// Folders are added without metadata and are logged only when an event source exists.
        /// </summary>
        private void AddFolders(List<GCCFolderNode> folderItems)
        {
            foreach (var folder in folderItems)
            {
                ((ProjectNode)ProjectNode).BuildProject.AddItemFast("Folder", folder.Include);
                if (this.EventSource != null)
                {
                    this.EventSource.Write(new LogEntry(LogSeverity.Info, "Added folder: "+folder.Include));
                }
            }
        }
    }
}
