/*
 * Expression node, visible only inside its assembly, that stores a constant's text as a string.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast.Expressions
{
    class ConstantExpressionNode : ExpressionNode
    {
        public ConstantExpressionNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            
        }

        public string Constant { get; set; }
    }
}
