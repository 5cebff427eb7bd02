/*
 * Root node of the syntax tree; Accept visits the root first, then each child through the default
 * walk.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class TranslationUnitNode : AvrGccAstNode
    {
        public TranslationUnitNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            
        }

        public override void Accept(IAvrGccAstVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
        }
    }
}
