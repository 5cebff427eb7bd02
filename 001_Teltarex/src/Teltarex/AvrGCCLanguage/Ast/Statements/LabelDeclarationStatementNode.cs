/*
 * Label statement; LabelNameNode holds the label as an identifier declarator, and it also inherits
 * a Declaration property from DeclarationStatementNode.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast.Statements
{
    /// <summary>
    /// Represents a statement defining a label
    /// </summary>
    public class LabelDeclarationStatementNode : DeclarationStatementNode
    {
        public LabelDeclarationStatementNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        public IdentifierDeclaratorNode LabelNameNode { get; set; }
    }
}
