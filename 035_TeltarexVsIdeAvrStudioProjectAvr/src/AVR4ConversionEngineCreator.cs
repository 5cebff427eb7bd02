/*
 * Supplies COM automation clients with a new conversion engine; the importer package returns this
 * creator when asked for AutomationName.
 */
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class AVR4ConversionEngineCreator
    {
        public const string AutomationName = "AVRStudio.AVR4ConversionEngineCreator";

        /// <summary>
        /// The engine starts without settings, so callers run it through Convert, which sets them
        /// first.
        /// </summary>
        public AVR4ConversionEngine Create()
        {
            return new AVR4ConversionEngine();
        }
    }
}
