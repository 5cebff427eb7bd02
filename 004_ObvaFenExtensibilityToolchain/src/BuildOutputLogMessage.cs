namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// A simple log message with enough data to parse into an existing Output Log window.
    /// </summary>
    public class BuildOutputLogMessage
    {
        public string FilePath { get; set; }
        public int    LineNumber { get; set; }
        public int    ColumnNumber { get; set; }

        /// <summary>
        /// The three flags are independent booleans and all start false. This class does not keep
        /// them mutually exclusive.
        /// </summary>
        public bool   IsWarning { get; set; }
        public bool   IsInformation { get; set; }
        public bool   IsError { get; set; }

        public string ErrorNumber { get; set; }
        public string LogMessageText { get; set; }
    }
}
