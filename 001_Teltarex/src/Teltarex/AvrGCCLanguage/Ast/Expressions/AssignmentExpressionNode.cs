/*
 * Expression node for an assignment; Left and Right hold the two operand expressions and start out
 * null.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast.Expressions
{
    public class AssignmentExpressionNode : ExpressionNode
    {
        public AssignmentExpressionNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
           
        }

        public ExpressionNode Left { get; set; }
        public ExpressionNode Right { get; set; }
    }
}
