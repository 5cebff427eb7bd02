using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// The base class for all inner-workings of individual tools which includes the location of the tool and file extensions supported.
    /// </summary>
    public abstract class ToolInformation
    {
        /// <summary>
        /// Full path name to the executable to execute.
        /// </summary>
        private string _fullPath;
        public string FullPath
        {
            get
            {
                return _fullPath;
            }

            internal set
            {
                _fullPath = value;
                // Name follows every FullPath change: "C:\tools\avr-gcc.exe" gives "avr-gcc", and
                // a null path gives null. On .NET Framework, invalid path characters throw
                // ArgumentException here.
                Name = Path.GetFileNameWithoutExtension(value);
            }
        }
        /// <summary>
        /// Friendly name of the tool since the executable name is not very user friendly.
        /// </summary>
        public string Name { get; protected set; }
        public string DisplayName { get; internal set; }
        public IEnumerable<string> SupportedInputFileExtensions { get; internal set; }
        public string SupportedOutputFileExtension { get; internal set; }

        /// <summary>
        /// Command line flag used by this tool to set the output file.
        /// </summary>
        private string _outputFileCommandLineFlag = "-o";
        /// <summary>
        /// Defaults to "-o" unless a factory overload or a caller replaces it.
        /// </summary>
        public string OutputFileCommandLineFlag
        {
            get
            {
                return _outputFileCommandLineFlag;
            }

            set
            {
                _outputFileCommandLineFlag = value;
            }
        }

        /// <summary>
        /// Command line flag used by this tool to specify argumnet from file.
        /// </summary>
        private string _argumentFromFile = "@";
        /// <summary>
        /// Defaults to "@", the prefix that names a file holding further arguments.
        /// </summary>
        public string ArgumentsFromFileCommandLineFlag
        {
            get
            {
                return _argumentFromFile;
            }
            set
            {
                _argumentFromFile = value;
            }
        }
    }
}
