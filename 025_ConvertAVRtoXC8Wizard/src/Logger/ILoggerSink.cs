namespace ConvertAVRtoXC8Wizard.Logger
{
    /// <summary>
    /// Primary interface for logging sinks for a source.
    /// </summary>
    public interface ILoggerSink
    {
        /// <summary>
        /// Sink to log project conversion start with the provided project name.
        /// </summary>
        /// <param name="projectName">Name of the project</param>
        void WriteProjectConversionStart(string projectName);

        /// <summary>
        /// Write the log message to the sink.
        /// </summary>
        /// <param name="message"></param>
        void Write(LogEntry message);

        /// <summary>
        ///  Notifies the sinks that project conversion has completed.
        /// </summary>
        /// <param name="status">The conversion status</param>
        void WriteProjectConversionEnd (ConversionStatus status);
    }
}
