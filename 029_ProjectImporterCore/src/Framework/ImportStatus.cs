namespace ProjectImporter.Core.Framework
{
    /// <summary>
    /// Status of the ImportProject activity.
    /// </summary>
    public enum ImportStatus
    {
        /// <summary>
        /// ImportProject activity started.
        /// </summary>
        Started = 0,

        /// <summary>
        /// ImportProject activity finished.
        /// </summary>
        Finished = 1,
    }
}
