namespace ConvertAVRtoXC8Wizard.Logger
{
    /// <summary>
    ///     Enumeration of possible log severities.
    /// </summary>
    public enum LogSeverity
    {
        /// <summary>
        /// Complete trace including all internal stepping and messages.
        /// </summary>
        Trace = 0x20,

        /// <summary>
        /// Successful completion of a step.
        /// </summary>
        Success = 0x10,

        /// <summary>
        /// Informational message.
        /// </summary>
        Info = 0x8,

        /// <summary>
        /// Warning.
        /// </summary>
        Warning = 0x4,

        /// <summary>
        /// Error.
        /// </summary>
        Error = 0x2,

        /// <summary>
        /// Fatal error, conversion aborted.
        /// </summary>
        Fatal = 0x1

    }
}
