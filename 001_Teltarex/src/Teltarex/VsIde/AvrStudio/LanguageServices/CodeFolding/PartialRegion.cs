/*
 * Holds a region's start line, start offset, nesting level and enclosing parent. Region adds the
 * end.
 */
namespace Teltarex.VsIde.AvrStudio.LanguageServices.CodeFolding
{
    class PartialRegion
    {
        public int                  StartLine         { get; set; }
        public int                  StartOffset       { get; set; }
        public int                  Level             { get; set; }
        public PartialRegion        PartialParent     { get; set; }
    }
}
