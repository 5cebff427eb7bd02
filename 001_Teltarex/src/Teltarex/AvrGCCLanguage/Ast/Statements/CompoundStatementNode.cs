/*
 * Statements begins as an empty list and only its reference is read-only, so callers add the
 * block's statements to it directly.
 */
using AvrGccLanguage.Lexing;
using System.Collections.Generic;

namespace Teltarex.AvrGCCLanguage.Ast.Statements
{
    /// <summary>
    /// Represents a { }-block statement
    /// </summary>
    public class CompoundStatementNode : StatementNode
    {
        public CompoundStatementNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            this.Statements = new List<StatementNode>();
        }

        public List<StatementNode> Statements { get; private set; }
    }
}
