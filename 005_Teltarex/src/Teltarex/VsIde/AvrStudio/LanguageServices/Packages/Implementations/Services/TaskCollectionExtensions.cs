using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.Services
{
    /// <summary>
    /// Adds or removes a set of tasks in the provider's collection.
    /// </summary>
    public static class TaskCollectionExtensions
    {
        public static void AddRange(this TaskProvider.TaskCollection collection, IEnumerable<TaskListItem> tasks)
        {
            foreach (var task in tasks)
            {
                collection.Add(task);
            }
        }

        /// <summary>
        /// The tasks are listed first, so a lazy selection over the collection itself can be removed.
        /// </summary>
        public static void RemoveTasks(this TaskProvider.TaskCollection collection, IEnumerable<TaskListItem> tasks)
        {
            foreach (var task in new List<TaskListItem>(tasks))
            {
                collection.Remove(task);
            }
        }
    }
}
