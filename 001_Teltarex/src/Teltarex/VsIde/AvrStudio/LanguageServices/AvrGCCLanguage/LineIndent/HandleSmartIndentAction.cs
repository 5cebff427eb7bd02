/*
 * Reads the caret position from the text view and hands it, with the caller's dedent and indent
 * flags, to a LineIndenter that rewrites the leading whitespace of the caret's line.
 */
using Microsoft.VisualStudio.TextManager.Interop;
using VSConstants = Microsoft.VisualStudio.VSConstants;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage.LineIndent
{
    /// <summary>
    /// Handles setting the indent of a newly inserted line.
    /// </summary>
    public class HandleSmartIndentAction
    {
        private readonly IVsTextView view;

        private readonly LineIndenter indenter;

        public HandleSmartIndentAction(IAvrGccSource source, IVsTextView view)
        {
            this.view = view;
            indenter = new LineIndenter(source, view);
        }

        /// <summary>
        /// Accepts a ready-made indenter instead of building one from a source.
        /// </summary>
        public HandleSmartIndentAction(IVsTextView view, LineIndenter indenter)
        {
            this.view = view;
            this.indenter = indenter;
        }

        public bool Execute(bool dedent, bool indent)
        {
            int col;
            int lineNumber;
            view.GetCaretPos(out lineNumber, out col);

            // Reports the action as handled even when the indenter changes nothing.
            indenter.SetIndentationForNextLine(lineNumber, col, dedent, indent);
            return true;
        }
    }
}
