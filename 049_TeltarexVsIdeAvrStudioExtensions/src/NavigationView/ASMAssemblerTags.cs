/*
 * Exposes six fixed upper-case tag names as get-only static properties, each initialised once, so
 * every reader of a tag shares one spelling and no caller can reassign it.
 */
namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.NavigationView
{
    /// <summary>
    /// Class to store All tags present in .tmp file
    /// </summary>
     internal static class ASMAssemblerTags
     {
        internal static string Labels { get; } = "LABELS";
        internal static string IncludedFiles{get;} = "INCLUDED_FILES";
        internal static string ObjectFiles{get;} = "OBJECT_FILES";
        internal static string HexFiles {get;} = "HEX_FILES";
        internal static string OutputFiles {get;} = "OUTPUT_FILES";
        internal static string WorkingDir {get;} = "WORKING_DIR";
    }
}
