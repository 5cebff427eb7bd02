/*
 * Expression node for a bare identifier, whose text is kept in Name and stays null until assigned.
 */
using System;
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast.Expressions
{
    public class IdentifierExpressionNode : ExpressionNode
    {
        public IdentifierExpressionNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            
        }

        public String Name { get; set; }
    }
}
