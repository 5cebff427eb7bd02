namespace ProjectImporter.Core.Logging
{
    /// <summary>
    /// Interface for logger sink.
    /// </summary>
    public interface ILoggerSink
    {
        /// <summary>
        /// Writes the start of the project conversion.
        /// </summary>
        /// <param name="projectName">Name of the project.</param>
        void WriteProjectConversionStart(string projectName);

        /// <summary>
        /// Used for all logging, which other methods was earlier used for, except ProjectConversionStart and ProjectConversionEnd
        /// </summary>
        /// <param name="message">Message to write in log file.</param>
        void Write(LogEntry message);

        /// <summary>
        /// Writes the end of the project conversion.
        /// </summary>
        /// <param name="status">The status.</param>
        void WriteProjectConversionEnd(ConversionStatus status);
    }
}
