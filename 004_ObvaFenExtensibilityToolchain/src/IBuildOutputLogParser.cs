namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// This interface is provided to implement methods to analyze lines and return information that
    /// we can then forward onto the output log window.
    /// </summary>
    public interface IBuildOutputLogParser
    {
        /// <summary>
        /// This method allows us to filter lines and produce a greater response.
        /// </summary>
        /// <param name="text">Incoming text</param>
        /// <returns>true if the intent is to parse a line, false otherwise</returns>
        bool IsLineRecognized(string text);

        /// <summary>
        /// This method is called if IsLineRecognized return true. This method will then return
        /// information that the caller may then print to the Output Log window.
        /// </summary>
        /// <param name="text">Incoming text</param>
        /// <returns>Information to print out in the output log window</returns>
        BuildOutputLogMessage ParseLine(string text);
    }
}
