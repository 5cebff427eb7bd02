// What the code editor and the debugger tell each other about sources changed during a debug session.
namespace Teltarex.AVRStudio.Internal.SystemStates
{
    public static class CodeEditorStates
    {
        /// <summary>
        /// A source was edited while the debug session ran.
        /// </summary>
        public static bool SourceCodeChangedDuringDebug { get; set; }

        /// <summary>
        /// The user was told once in this session that the sources no longer match the program.
        /// </summary>
        public static bool DebugSourceCodeModifiedWariningMessageShown { get; set; }
    }
}
