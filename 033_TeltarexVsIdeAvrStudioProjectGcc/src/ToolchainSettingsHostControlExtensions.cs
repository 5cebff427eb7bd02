using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    internal static class ToolchainSettingsHostControlExtensions
    {
        /// <summary>
        /// Turns the settings editor's status updates on or off: the hosted editor takes them when it
        /// reports its status (IProjectPropertiesStatus), else the host control's input follows.
        /// </summary>
        public static void EnableStatusControl(this AvrToolchainSettingsEditorHostControl hostControl, bool status)
        {
            var statusControl = hostControl as object as Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls.IProjectPropertiesStatus;
            if (statusControl != null)
            {
                statusControl.EnableStatusControl(status);
                return;
            }
            hostControl.Enabled = status;
        }
    }
}
