/*
 * Expression node for array indexing that stores only the subscript expression in IndexNode.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast.Expressions
{
    public class ArrayIndexingExpressionNode : ExpressionNode
    {
        public ArrayIndexingExpressionNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            
        }

        public ExpressionNode IndexNode { get; set; }
    }
}
