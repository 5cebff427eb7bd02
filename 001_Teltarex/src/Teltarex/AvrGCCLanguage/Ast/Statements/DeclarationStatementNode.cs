/*
 * Declaration statement wrapping one DeclarationNode in Declaration, which stays null until
 * assigned; LabelDeclarationStatementNode derives from it.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast.Statements
{
    /// <summary>
    /// Represents a variable declaration statement
    /// </summary>
    public class DeclarationStatementNode : StatementNode
    {
        public DeclarationStatementNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        public DeclarationNode Declaration { get; set; }
    }
}
