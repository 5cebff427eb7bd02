namespace ConvertAVRtoXC8Wizard.Logger
{
    /// <summary>
    ///     Primary interface for importing logger.
    /// </summary>
    public interface IImportSummaryLogger
    {
        /// <summary>
        /// Register a sink with the logger.
        /// </summary>
        /// <param name="sink">Sink to register</param>
        void RegisterSink(ILoggerSink sink);

        /// <summary>
        /// Clear the current registered sinks.
        /// </summary>
        void ClearSinks();

        /// <summary>
        /// Perform logging to enabled sinks.
        /// </summary>
        /// <param name="message">Message at specified level</param>
        void Write(LogEntry message);

        /// <summary>
        /// Notifies the sinks that a project conversion job has started.
        /// </summary>
        /// <param name="projectName">Name of the project</param>
        void WriteProjectConversionStart(string projectName);

        /// <summary>
        /// Informs the sinks that project conversion has completed. 
        /// </summary>
        /// <param name="status">The conversion status</param>
        void WriteProjectConversionEnd (ConversionStatus status);
    }
}
