/*
 * Function definition made of specifiers, a declarator and a compound-statement body.
 */
using AvrGccLanguage.Lexing;
using Teltarex.AvrGCCLanguage.Ast.Statements;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class FunctionDefinitionNode : ExternalDeclarationNode
    {
        public FunctionDefinitionNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            
        }

        public DeclarationSpecifierNode DeclarationSpecifier { get; set; }
        public DeclaratorNode Declarator { get; set; }
        public CompoundStatementNode Body { get; set; }

        public override void Accept(IAvrGccAstVisitor visitor)
        {
            // The visitor gets this node; the base call is ExternalDeclarationNode.Accept, which
            // is empty, so Body and the other parts are not walked here.
            visitor.Visit(this);
            base.Accept(visitor);
        }
    }
}
