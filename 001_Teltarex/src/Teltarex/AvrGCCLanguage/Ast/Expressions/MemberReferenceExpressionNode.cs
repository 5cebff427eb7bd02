/*
 * Member access expression: MemberNode holds the member expression, and IsPointer flags access
 * through a pointer, defaulting to false.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast.Expressions
{
    public class MemberReferenceExpressionNode : ExpressionNode
    {
        public MemberReferenceExpressionNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            
        }

        public ExpressionNode MemberNode { get; set; }

        public bool IsPointer { get; set; }
    }
}
