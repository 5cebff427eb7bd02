/*
 * Base statement node; it keeps the inherited Accept, which passes the visitor to each child.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast.Statements
{
    public class StatementNode : AvrGccAstNode
    {
        public StatementNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }
    }
}
