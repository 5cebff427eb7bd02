namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
    /// <summary>
    /// A properties editor that shows why it is disabled while a build or debug session runs.
    /// </summary>
    public interface IProjectPropertiesStatus
    {
        void EnableStatusControl(bool status);
    }
}
