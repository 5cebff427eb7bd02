/*
 * Applies per-file comment analysis to every item of a project. Adding queues a background scan
 * for each file path. Removing first cancels any pending scans for those paths and then clears
 * their tasks from the TaskListManager.
 */
using ObvaFen.LanguageServices;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList
{
    internal class ProjectCommentTaskTokensAnalyzer
    {
        private TaskListManager taskListManager;
        internal ProjectCommentTaskTokensAnalyzer(TaskListManager taskListManager)
        {
            this.taskListManager = taskListManager;
        }

        /// <SUMMARY>
        /// Creates task corresponding to each item and adds it to task list manager.
        /// </SUMMARY>
        public void AddCommentTasks(InternalServices.Project project)
        {
            var tasksAnalyzer = new FileCommentTaskTokensAnalyzer(taskListManager);
            var filePaths = project.GetItemFilePaths();
            foreach (var filePath in filePaths)
            {
                tasksAnalyzer.AddCommentTasks(project, filePath);
            }
        }

        public void RemoveCommentTasks(InternalServices.Project project)
        {
            var filePaths = project.GetItemFilePaths();
            // Cancelling first keeps a queued scan from adding tasks back after they are cleared;
            // the queued job also checks IsLoaded and HasItem before adding.
            InternalServices.BackgroundFileAnalyzer.CancelRange(filePaths);
            foreach (var filePath in filePaths)
            {
                taskListManager.ClearTasksAssociatedWithDocument(filePath);
            }
        }
    }
}
