/*
 * Abstract base for top-level declarations; its Accept is empty, so subclasses must override it to
 * be visited at all.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public abstract class ExternalDeclarationNode : AvrGccAstNode
    {
        protected ExternalDeclarationNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        public override void Accept(IAvrGccAstVisitor visitor)
        {
            
        }
    }
}
