/*
 * Keeps the task list in step with project lifetime. On load it scans all project files and
 * subscribes to item add and remove events. On unload it drops the project's tasks, unsubscribes
 * and disposes the project. Added items are scanned, and removed items have their pending scan
 * cancelled and their tasks cleared.
 */
using ObvaFen.LanguageServices;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList
{
    internal class ProjectListener
    {
        private TaskListManager taskListManager;
        private ProjectCommentTaskTokensAnalyzer projectAnalyzer;

        public ProjectListener(TaskListManager taskListManager)
        {
            InternalServices.EventsManager.ProjectLoaded += EventsManager_ProjectLoaded;
            InternalServices.EventsManager.ProjectUnloaded += EventsManager_ProjectUnloaded;
            this.taskListManager = taskListManager;
            this.projectAnalyzer = new ProjectCommentTaskTokensAnalyzer(taskListManager);
        }

        private void EventsManager_ProjectUnloaded(object sender, InternalServices.ProjectEventArgs e)
        {
            var project = e.Project;
            this.projectAnalyzer.RemoveCommentTasks(project);
            // Unsubscribing before Dispose stops item events from reaching this listener once the
            // project is gone.
            project.ItemAdded -= this.project_ItemAdded;
            project.ItemRemoved -= this.project_ItemRemoved;
            project.Dispose();
        }

        private void EventsManager_ProjectLoaded(object sender, InternalServices.ProjectEventArgs e)
        {
            var project = e.Project;
            this.projectAnalyzer.AddCommentTasks(project);
            project.ItemAdded += this.project_ItemAdded;
            project.ItemRemoved += this.project_ItemRemoved;
        }

        private void project_ItemRemoved(object sender, InternalServices.ProjectItemEventArgs e)
        {
            // Cancel comes before clearing, so that a queued scan for this path cannot add its
            // tasks back after they are removed.
            InternalServices.BackgroundFileAnalyzer.Cancel(e.ItemFilePath);
            taskListManager.ClearTasksAssociatedWithDocument(e.ItemFilePath);
        }

        private void project_ItemAdded(object sender, InternalServices.ProjectItemEventArgs e)
        {
            var tasksAnalyzer = new FileCommentTaskTokensAnalyzer(taskListManager);
            tasksAnalyzer.AddCommentTasks(e.Project, e.ItemFilePath);
        }
    }
}
