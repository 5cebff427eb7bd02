/*
 * Keeps the shell task list in step with the comment tasks found for each document. Every change
 * to the provider's task collection is marshalled to the UI thread. Documents are matched by exact
 * path string, and added tasks get a navigate handler that routes back to the provider.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;
using Task = Microsoft.VisualStudio.Shell.TaskListItem;
using Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Interfaces;
using Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.Services;
using Teltarex.VsIde.AvrStudio.LanguageServices.Packages.InternalServices;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList
{
    internal class TaskListManager
    {
        /// <summary>
        /// Treats two tasks as the same when document, line, column, category and text all match,
        /// so an unchanged task from a rescan is kept by ClearTasksAssociatedWithDocumentExcept.
        /// </summary>
        private class TaskComparer : IEqualityComparer<Task>
        {
            public bool Equals(Task x, Task y)
            {
                return x.Document == y.Document &&
                    x.Line == y.Line &&
                    x.Column == y.Column &&
                    x.Category == y.Category &&
                    x.Text == y.Text;
            }

            public int GetHashCode(Task obj)
            {
                return 
                    (obj.Document ?? "").GetHashCode() ^
                    obj.Line ^
                    obj.Column ^
                    (int)obj.Category ^
                    (obj.Text ?? "").GetHashCode();
            }
        }

        private AvrTaskProvider taskProvider;

        public TaskListManager(AvrTaskProvider taskProvider)
        {
            this.taskProvider = taskProvider;
        }

        public void ClearTasksAssociatedWithDocumentExcept(string path, IEnumerable<Task> tasks)
        {
            this.RunActionOnUIThread(() =>
                                          {
                                              // Selects the file's tasks that are not in the given
                                              // set, leaving equal ones in place rather than
                                              // re-adding them.
                                              var tasksToRemove =
                                                  this.GetTasksFromFile(path).Except(tasks, new TaskComparer());

                                              if (tasksToRemove.Any())
                                              {
                                                  this.taskProvider.Tasks.RemoveTasks(tasksToRemove);
                                              }
                                          });
        }

        public void Clear()
        {
            this.RunActionOnUIThread(() => this.taskProvider.Tasks.Clear());
        }

        public void ClearTasksAssociatedWithDocument(string path)
        {
            this.RunActionOnUIThread(() =>
                                          {
                                              var tasksToRemove = this.GetTasksFromFile(path);

                                              if (tasksToRemove.Any())
                                              {
                                                  this.taskProvider.Tasks.RemoveTasks(tasksToRemove);
                                              }
                                          });
        }

        private IEnumerable<Task> GetTasksFromFile(string path)
        {
            return
                new List<Task>(this.taskProvider.Tasks.Cast<Task>()).Where(task => task.Document == path);
        }

        public void AddTasks(string filePath, IEnumerable<Task> tasks)
        {
            if (!tasks.Any())
            {
                return;
            }

            foreach (var task in tasks)
            {
                // Handlers are attached before the tasks reach the collection, so every added task
                // can navigate through the provider.
                AttachTaskProviderNavigatorToTask(task);
            }

            this.RunActionOnUIThread(() => this.taskProvider.Tasks.AddRange(tasks));
        }

        private void AttachTaskProviderNavigatorToTask(Task task)
        {
            task.Navigate += 
                (args, sender) => this.taskProvider.Navigate(task);
        }

        private void RunActionOnUIThread(Action action)
        {
            // Every task-collection change in this class goes through here, so all of them run on
            // the shell's UI thread.
            ThreadHelper.Generic.Invoke(action);
        }
    }
}
