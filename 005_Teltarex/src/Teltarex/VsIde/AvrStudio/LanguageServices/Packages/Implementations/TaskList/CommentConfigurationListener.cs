/*
 * Rebuilds comment tasks for the whole solution whenever the configured task tokens change. It
 * clears the shared TaskListManager and then queues every loaded project's files for analysis
 * again.
 */
using Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList
{
    using System;

    internal class CommentConfigurationListener
    {
        private TaskListManager taskListManager;
        private ProjectCommentTaskTokensAnalyzer projectAnalyzer;

        internal CommentConfigurationListener(TaskListManager taskListManager)
        {
            this.taskListManager = taskListManager;
            CommentTaskTokensManager.Instance.CommentTaskTokensChanged +=
                this.Instance_CommentTaskTokensChanged;
            this.projectAnalyzer = new ProjectCommentTaskTokensAnalyzer(taskListManager);
        }

        private void Instance_CommentTaskTokensChanged(object sender, EventArgs e)
        {
            var solution = new InternalServices.Solution();
            // Clearing first drops tasks found with the old tokens. The re-scan below adds tasks
            // through queued background jobs, so the list stays empty until those jobs finish.
            taskListManager.Clear();
            foreach (var project in solution.GetLoadedProjects())
            {
                this.projectAnalyzer.AddCommentTasks(project);
            }
        }
    }
}
