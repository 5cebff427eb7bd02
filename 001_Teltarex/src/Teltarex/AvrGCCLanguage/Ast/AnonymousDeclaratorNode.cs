/*
 * Declarator node for a declarator with no name; wherever it sits in a declarator chain, its text
 * is always <Anonymous>.
 */
using System;
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class AnonymousDeclaratorNode : DeclaratorNode
    {
        public AnonymousDeclaratorNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        protected override String GetString()
        {
            return "<Anonymous>";
        }
    }
}
