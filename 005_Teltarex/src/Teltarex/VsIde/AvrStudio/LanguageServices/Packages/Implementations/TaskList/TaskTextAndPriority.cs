using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList
{
    /// <summary>
    /// Encapsulates a Task List task token and it's priority.
    /// </summary>
    internal class TaskTextAndPriority
    {
        public string Text { get; set; }
        public VSTASKPRIORITY Priority { get; set; }
    }
}
