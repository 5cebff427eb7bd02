/*
 * Runs SetCurrentTool for the selected target's tool on a pool thread and, when it completes
 * normally, passes its result and the tool to UpdateConnectedDeviceAndToolInUI.
 */
using System.Threading.Tasks;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.Programming.Tasks
{
    /// <summary>
    /// Connects the selected tool and updates the dialog with the connected device.
    /// </summary>
    public class BindToolAndDeviceTask : ProgrammingTask
    {
        public override void Run(ProgrammingDialog dialog)
        {
            TargetItem targetItem = dialog.comboTargets.SelectedItem as TargetItem;
            IKnownTool tool = targetItem != null ? targetItem.Tool : null;
            if (tool == null)
            {
                return;
            }

            ProgTask = Task.Factory.StartNew(() => dialog.SetCurrentTool(tool));
            // The continuation is skipped when SetCurrentTool faults or the token is canceled
            // first. TaskScheduler.Current is the default pool scheduler unless Run is called from
            // inside a task.
            ProgTask.ContinueWith(
                t => dialog.UpdateConnectedDeviceAndToolInUI(t.Result, tool),
                CancellationToken.Token,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.Current);
        }
    }
}
