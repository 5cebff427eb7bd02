/*
 * Finds comment tasks for one project file on the background analyzer. A finder is chosen by file
 * extension and the scan runs in a queued job. The results go to the shared TaskListManager only
 * if the project is still loaded and still contains the file when the scan finishes.
 */
using ObvaFen.LanguageServices;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Microsoft.VisualStudio.Shell;
    using Task = Microsoft.VisualStudio.Shell.TaskListItem;

    class FileCommentTaskTokensAnalyzer
    {
        private TaskListManager taskListManager;

        public FileCommentTaskTokensAnalyzer(TaskListManager taskListManager)
        {
            this.taskListManager = taskListManager;
        }

        /// <SUMMARY>
        /// Creates task corresponding to each item and adds it to task list manager.
        /// </SUMMARY>
        public void AddCommentTasks(InternalServices.Project project, string filePath)
        {
            string extension = Path.GetExtension(filePath);
            var task = CommentTaskFinderFactory.CreateByFileExtension(extension);
            // No finder means no scanner exists for this extension, so the file adds no tasks.
            if (task == null)
            {
                return;
            }
            InternalServices.BackgroundFileAnalyzer.Queue(filePath, () =>
            {
                try
                {
                    // ToList forces the lazy scan to run here, inside the try, so file and scan
                    // errors are caught and logged instead of escaping the background job.
                    List<Task> tasks = task.FindCommentTasks(filePath).ToList();
                    if (project.IsLoaded && project.HasItem(filePath))
                    {
                        taskListManager.AddTasks(filePath, tasks);
                    }
                }
                catch (Exception e)
                {
                    try
                    {
                        // Catch exceptions, so we won't kill this process down.
                        ActivityLog.LogError("AVR Task Provider :: ProjectListener", e.ToString());
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }
    }
}
