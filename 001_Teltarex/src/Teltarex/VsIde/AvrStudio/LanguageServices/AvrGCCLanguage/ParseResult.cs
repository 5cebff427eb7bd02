/*
 * Holds the parse tree of a translation unit together with its root scope.
 */
using LanguageServicesFactory;
using Teltarex.AvrGCCLanguage.Ast;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    public class ParseResult
    {
        public TranslationUnitNode TranslationUnitNode { get; set; }
        public Scope RootScope { get; set; }
    }
}
