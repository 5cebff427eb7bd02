using System.Threading.Tasks;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;

namespace Teltarex.Programming.Tasks
{
    /// <summary>
    /// Reads the target voltage in the background.
    /// </summary>
    public class ReadVoltageTask : ProgrammingTask
    {
        public override void Run(ProgrammingDialog dialog)
        {
            // Runs on the thread pool with no continuation, so the cancellation token is never
            // used.
            ProgTask = Task.Factory.StartNew(() => dialog.ReadVtg(dialog));
        }
    }
}
