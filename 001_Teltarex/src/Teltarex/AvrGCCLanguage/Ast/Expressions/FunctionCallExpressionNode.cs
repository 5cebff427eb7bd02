/*
 * Function call expression; ParameterNodes starts as an empty list that receives the argument
 * expressions, and only its reference is fixed.
 */
using System.Collections.Generic;
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast.Expressions
{
    public class FunctionCallExpressionNode : ExpressionNode
    {
        public FunctionCallExpressionNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            ParameterNodes = new List<ExpressionNode>();
        }

        public List<ExpressionNode> ParameterNodes { get; private set; }
    }
}
