/*
 * Goto statement whose target label is kept as a plain string, unlike label statements, which use
 * a declarator node.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast.Statements
{
    /// <summary>
    /// Represents a 'goto' label statement
    /// </summary>
    public class GotoStatementNode : StatementNode
    {
        public GotoStatementNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {

        }

        public string LabelName { get; set; }
    }
}
