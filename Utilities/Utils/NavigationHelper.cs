// Goes from a build error in the error list (a task list item) to its place in the source.
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class NavigationHelper
    {
        /// <summary>
        /// Opens the task's document and puts the caret on its line and column (both counted from 0).
        /// </summary>
        public static void NavigateToDocument(IServiceProvider serviceProvider, TaskListItem task)
        {
            if (task == null || string.IsNullOrEmpty(task.Document))
            {
                throw new ArgumentException("The task names no document.", "task");
            }
            IVsUIHierarchy hierarchy;
            uint itemId;
            IVsWindowFrame frame;
            IVsTextView textView;
            VsShellUtilities.OpenDocument(serviceProvider, task.Document, VSConstants.LOGVIEWID_Code, out hierarchy, out itemId, out frame, out textView);
            if (frame != null)
            {
                ErrorHandler.ThrowOnFailure(frame.Show());
            }
            if (textView != null)
            {
                int line = Math.Max(task.Line, 0);
                int column = Math.Max(task.Column, 0);
                ErrorHandler.ThrowOnFailure(textView.SetCaretPos(line, column));
                textView.CenterLines(line, 1);
            }
        }
    }
}
