/*
 * Answers the editor's completion requests. GetDeclarations asks an AvrGccResolver, built for this
 * service and source, for completions at the caret, passing the parse result stored at
 * construction. It wraps the list so the completion window can read count, names, descriptions and
 * glyphs by index. Data tips, method tips and goto requests get no answer.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// Completions from keywords and snippets, through the resolver.
    /// </summary>
    public class AvrGccAuthoringScope : AuthoringScope
    {
        private readonly AvrGccResolver resolver;
        private readonly object parseResult;

        public AvrGccAuthoringScope(AvrGccLanguageService service, AvrGccSource source, object parseResult)
        {
            // The resolver is built once here and reused for every request made on this scope.
            resolver = new AvrGccResolver(service, source);
            this.parseResult = parseResult;
        }

        public override string GetDataTipText(int line, int col, out TextSpan span)
        {
            span = new TextSpan();
            return null;
        }

        public override Declarations GetDeclarations(IVsTextView view, int line, int col, TokenInfo info, ParseReason reason)
        {
            // A new list is built for each request, from the parse result saved when the scope was
            // created.
            return new AvrGccDeclarations(resolver.FindCompletions(parseResult, line, col));
        }

        public override Methods GetMethods(int line, int col, string name)
        {
            return null;
        }

        public override string Goto(VSConstants.VSStd97CmdID cmd, IVsTextView textView, int line, int col, out TextSpan span)
        {
            span = new TextSpan();
            return null;
        }

        private class AvrGccDeclarations : Declarations
        {
            /// <summary>
            /// Must not be null; every member indexes into it, and an index must be below GetCount.
            /// </summary>
            private readonly IList<AvrGccDeclaration> declarations;

            public AvrGccDeclarations(IList<AvrGccDeclaration> declarations)
            {
                this.declarations = declarations;
            }

            public override int GetCount() { return declarations.Count; }

            public override string GetDescription(int index) { return declarations[index].Description; }

            public override string GetDisplayText(int index) { return declarations[index].Title; }

            /// <summary>
            /// Snippet entries and keyword entries get different glyph indices, so the list can
            /// show them with different icons.
            /// </summary>
            public override int GetGlyph(int index) { return declarations[index].IsSnippet ? 205 : 206; }

            /// <summary>
            /// Name and display text are both the title, which is the keyword or the snippet
            /// shortcut.
            /// </summary>
            public override string GetName(int index) { return declarations[index].Title; }
        }
    }
}
