/*
 * Declarator link for an array suffix; it stores no size, so its part of a chain's text is always
 * [].
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class ArrayDeclaratorNode : DeclaratorNode
    {
        public ArrayDeclaratorNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        protected override string GetString()
        {
            return "[]";
        }
    }
}
