using Microsoft.VisualStudio.Package;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage.LineIndent
{
    /// <summary>
    /// Interface collects all methods required by line indenters.
    /// </summary>
    public interface ILineIndenter
    {
        void SetIndentationForNextLine(int lineNo, int colNo, bool dedent, bool indent);
    }
}
