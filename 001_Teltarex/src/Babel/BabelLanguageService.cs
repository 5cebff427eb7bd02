/*
 * Base language service named "GCC" that hands out a new AvrGccLanguageScanner for each buffer.
 * ParseSource sends brace-highlight and brace-match requests on AvrGccSource buffers to
 * HighlightBraces, which does nothing in this class. It then returns GetAuthoringScope(null),
 * which is null unless a subclass overrides it.
 */
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;
using Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage;

namespace Babel
{
    /// <summary>
    /// Base of the language service: colours through the GCC scanner and answers brace requests
    /// from the source text.
    /// </summary>
    public abstract class BabelLanguageService : LanguageService
    {
        public override string Name
        {
            get { return "GCC"; }
        }

        public override IScanner GetScanner(IVsTextLines buffer)
        {
            // A new scanner per call, so buffers never share lexer state.
            return new AvrGccLanguageScanner();
        }

        public override AuthoringScope ParseSource(ParseRequest req)
        {
            var source = GetSource(req.FileName) as AvrGccSource;
            // Other buffer types and other parse reasons skip brace handling.
            if (source != null && (req.Reason == ParseReason.HighlightBraces || req.Reason == ParseReason.MatchBraces))
            {
                HighlightBraces(source, req);
            }
            // Every request, brace or not, ends here with a null parse result.
            return GetAuthoringScope(null);
        }

        public virtual AuthoringScope GetAuthoringScope(object sourceParseResult)
        {
            return null;
        }

        public virtual void HighlightBraces(AvrGccSource source, ParseRequest request)
        {
        }
    }
}
