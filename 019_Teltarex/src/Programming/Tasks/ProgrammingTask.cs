/*
 * Base for dialog operations that start a Task<bool> in Run and store it in ProgTask, so that
 * Cancel can signal it through the shared cancellation source.
 */
using System.Threading;
using System.Threading.Tasks;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;

namespace Teltarex.Programming.Tasks
{
    /// <summary>
    /// A background operation run on behalf of the programming dialog.
    /// </summary>
    public abstract class ProgrammingTask
    {
        private Task<bool> task;
        private CancellationTokenSource cancellationToken = new CancellationTokenSource();

        public abstract void Run(ProgrammingDialog dialog);

        protected Task<bool> ProgTask
        {
            get { return task; }
            set { task = value; }
        }

        protected CancellationTokenSource CancellationToken
        {
            get { return cancellationToken; }
            set { cancellationToken = value; }
        }

        /// <summary>
        /// Only signals the source, which stops work that observes its token. It always returns
        /// true, and the source stays canceled unless a subclass assigns a new one.
        /// </summary>
        public bool Cancel()
        {
            if (task != null && !task.IsCompleted)
            {
                cancellationToken.Cancel();
                while (task.IsCanceled)
                {
                    Thread.Sleep(10);
                }
            }

            return true;
        }
    }
}
