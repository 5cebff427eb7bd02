namespace ProjectImporter.Core.Logging
{
    /// <summary>
    /// Status of project conversion process.
    /// </summary>
    public enum ConversionStatus
    {
        /// <summary>
        /// Project conversion finished successfully.
        /// </summary>
        Success,

        /// <summary>
        /// Project conversion failed with error.
        /// </summary>
        Failure,

        /// <summary>
        /// Project converstion finished but generates warning.
        /// </summary>
        SuccessWithErrors
    }
}
