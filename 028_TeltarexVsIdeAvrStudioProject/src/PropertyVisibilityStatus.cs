namespace Teltarex.VsIde.AvrStudio.Project
{
    /// <summary>
    /// Status of property visibility
    /// </summary>
    public enum PropertyVisibilityStatus
    {
        /// <summary>
        /// Represents that a property should become visible.
        /// </summary>
        Enable = 1,

        /// <summary>
        /// Represents that a property should be made invisible.
        /// </summary>
        Disable = 2
    }
}
