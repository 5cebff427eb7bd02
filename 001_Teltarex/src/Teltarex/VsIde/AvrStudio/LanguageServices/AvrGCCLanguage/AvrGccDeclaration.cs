/*
 * Holds one completion entry: its title, description and snippet flag. A keyword uses its own text
 * as both title and description. A snippet takes its shortcut and description from the VsExpansion
 * and is marked as a snippet.
 */
using Microsoft.VisualStudio.TextManager.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// One completion entry: a keyword or a snippet shortcut.
    /// </summary>
    public class AvrGccDeclaration
    {
        public AvrGccDeclaration(string keyword)
        {
            Title = keyword;
            Description = keyword;
        }

        public AvrGccDeclaration(VsExpansion expansion)
        {
            Title = expansion.shortcut;
            Description = expansion.description;
            IsSnippet = true;
        }

        public string Title { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// Stays false for entries built from a keyword.
        /// </summary>
        public bool IsSnippet { get; private set; }
    }
}
