using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages
{
    /// <summary>
    /// Service id of the comment task provider.
    /// </summary>
    [Guid("2c639cec-567f-40a0-b333-e404ea083f27")]
    public interface SAvrTaskProvider
    {
    }

    /// <summary>
    /// The task list's provider of comment tasks. The task list tells it when the user's task
    /// tokens change.
    /// </summary>
    public class AvrTaskProvider : TaskProvider, SAvrTaskProvider, IVsTaskListEvents
    {
        public AvrTaskProvider(IServiceProvider provider)
            : base(provider)
        {
        }

        public event EventHandler CommentTaskTokensChanged;

        /// <summary>
        /// Registers the provider with the task list (the base class does so on first use) and
        /// returns the list.
        /// </summary>
        public IVsTaskList GetTaskList()
        {
            Refresh();
            return GetService(typeof(SVsTaskList)) as IVsTaskList;
        }

        /// <summary>
        /// Opens the task's document at its line in the code view.
        /// </summary>
        public bool Navigate(TaskListItem task)
        {
            return Navigate(task, VSConstants.LOGVIEWID_Code);
        }

        public int OnCommentTaskInfoChanged()
        {
            var handler = CommentTaskTokensChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            return VSConstants.S_OK;
        }
    }
}
