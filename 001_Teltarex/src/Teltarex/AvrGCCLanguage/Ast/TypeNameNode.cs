/*
 * Type name made of a specifier node and a declarator; it keeps the default child-walking Accept.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class TypeNameNode : AvrGccAstNode
    {
        public TypeNameNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            
        }

        public DeclarationSpecifierNode DeclarationSpecifier { get; set; }
        public DeclaratorNode Declarator { get; set; }
    }
}
