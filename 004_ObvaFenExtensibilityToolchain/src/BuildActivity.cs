namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// This class holds a Build Activity like creating a HEX file from given ASECXXX file.
    /// Call the method to get the executble with command line to execute Command Line.
    /// </summary>
    public class BuildActivity
    {
        /// <summary>
        /// Both are set only by the constructor, so the command string cannot change afterwards.
        /// </summary>
        private string ToolExecutableNameWithPath { get; set; }
        private string CommandLine { get; set; }
        
        public BuildOrder BuildOrder { get; private set; }
        
        public BuildActivity(string toolExecutableNameWithPath, string commandLine, BuildOrder buildOrder)
        {
            ToolExecutableNameWithPath = toolExecutableNameWithPath;
            CommandLine = commandLine;
            BuildOrder = buildOrder;
        }

        /// <summary>
        /// Returns an executable command that is ready to be launched like passed onto CMD.exe.
        /// Do not modify this return value.
        /// </summary>
        public string GetActivityAsExecutableCommand()
        {
            // Joined with one space and no quoting: "tool.exe" and "-a b" give "tool.exe -a b".
            return ToolExecutableNameWithPath + " " + CommandLine;
        }
    }
}
