/*
 * Supplies completion lists for the GCC editor, the only resolver query here that returns data;
 * members, methods and quick info always come back empty. FindCompletions takes the token text at
 * the cursor, fetches the snippet declarations from the language service, and passes both, with
 * the scanner's keywords, to GetDeclarations, which keeps the entries whose title starts with that
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Babel;
using AvrGccLanguage.Lexing;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    public class AvrGccResolver : IASTResolver
    {
        private AvrGccLanguageService _avrGccLanguageService;
        private AvrGccSource _avrGccSource;

        public AvrGccResolver(AvrGccLanguageService languageService, AvrGccSource source)
        {
            _avrGccLanguageService = languageService;
            _avrGccSource = source;
        }

        public IList<AvrGccDeclaration> FindCompletions(object objParseResult, int line, int col)
        {
            string word_part_at_cursor = _avrGccSource.GetTokenText(line, col);
            IEnumerable<AvrGccDeclaration> snippets = _avrGccLanguageService.GetSnippets();
            
            return GetDeclarations(word_part_at_cursor, Scanner.Keywords, snippets).ToList();
        }

        public IEnumerable<AvrGccDeclaration> GetDeclarations(string textAtCursor, IEnumerable<string> keywords,
                                                              IEnumerable<AvrGccDeclaration> snippets)
        {
            // Surrounding whitespace is trimmed; an empty prefix matches every title, so all
            // snippets and keywords are returned.
            textAtCursor = textAtCursor.Trim();

            IEnumerable<AvrGccDeclaration> decls = from keyword in keywords select new AvrGccDeclaration(keyword);

            Func<AvrGccDeclaration, bool> declarationFilter = decl => decl.Title.StartsWith(textAtCursor);

            // Snippets come before keywords; for the prefix "wh", a snippet titled "while" would
            // be listed ahead of any keyword starting with "wh".
            return snippets.Where(declarationFilter).Concat(decls.Where(declarationFilter));
        }

        public IList<AvrGccDeclaration> FindMembers(object result, int line, int col)
        {
            return new List<AvrGccDeclaration>();
        }

        public string FindQuickInfo(object result, int line, int col)
        {
            return string.Empty;
        }

        #region IASTResolver Members

        public IList<Method> FindMethods(object result, int line, int col, string name)
        {
            return new List<Method>();
        }

        #endregion
    }
}
