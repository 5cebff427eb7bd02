/*
 * Declaration used for a function parameter; it adds nothing to DeclarationNode.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class ParameterDeclarationNode : DeclarationNode
    {
        public ParameterDeclarationNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }
    }
}
