using AvrGccLanguage.Lexing;
using Teltarex.AvrGCCLanguage.Ast.Expressions;

namespace Teltarex.AvrGCCLanguage.Ast.Statements
{
    /// <summary>
    /// Represents an expression as a statement
    /// </summary>
    public class ExpressionStatementNode : StatementNode
    {
        /// <summary>
        /// Expression stays null until assigned. Accept is inherited, so this node gets no Visit
        /// call.
        /// </summary>
        public ExpressionStatementNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        /// <summary>
        /// The expression this statement represents
        /// </summary>
        public ExpressionNode Expression { get; set; }
    }
}
