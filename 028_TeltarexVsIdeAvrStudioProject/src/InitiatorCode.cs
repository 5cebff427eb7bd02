namespace Teltarex.VsIde.AvrStudio.Project
{
    /// <summary>
    /// To track the reason of triggering firmware upgrade 
    /// </summary>
    public enum InitiatorCode
    {
        /// <summary>
        /// Triggered when debug is started or when project build is initiated.
        /// </summary>
        DebugOrBuild = 1,

        /// <summary>
        /// Triggered when project build is initiated from an external script or make file.
        /// </summary>
        ExternalMakeFile = 2
    }
}
