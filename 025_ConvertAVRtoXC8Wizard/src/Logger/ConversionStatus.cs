namespace ConvertAVRtoXC8Wizard.Logger
{
    /// <summary>
    /// Enum for conversion status.
    /// </summary>
    public enum ConversionStatus
    {
        /// <summary> The effective status of the project conversion is either warning or success.
        /// Warnings and/or information will be available in the project conversion log for review.
        /// </summary>
        Success,
        /// <summary>
        /// Conversion failed. Error will be available in the project conversion log for review.
        /// </summary>
        Failure,

        /// <summary>
        /// Indicates the conversion is success with warnings and/ or errors. The details will be accessible in the project conversion log for review.
        /// </summary>
        SuccessWithErrors,

        /// <summary>
        /// Indicates the conversion has not started for this particular project.
        /// </summary>
        NotStarted
    }
}
