using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// AVR4 import automation configuration class
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class Avr4ImportAutomationConfiguration
    {
        /// <summary>
        /// AvrStudio 4 project path.
        /// </summary>
        public string AvrStudio4ProjectPath { get; set; }

        /// <summary>
        /// Avr Studio 5 path.
        /// </summary>
        public string AvrStudio5Path { get; set; }

        /// <summary>
        /// An automation configuration
        /// </summary>
        public static Avr4ImportAutomationConfiguration configuration = new Avr4ImportAutomationConfiguration();
        /// <summary>
        /// The singleton instance of the automation configuration
        /// </summary>
        public static Avr4ImportAutomationConfiguration Instance
        {
            // Shared instance; the backing field is public, so assigning it replaces what Instance
            // returns.
            get { return configuration; }
        }
    } //class Avr4ImportAutomationConfiguration
}
