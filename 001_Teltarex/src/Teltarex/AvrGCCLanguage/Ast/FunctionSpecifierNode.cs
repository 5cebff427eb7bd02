/*
 * Holds a function specifier word as a string; its Accept is empty, so visitors never reach it.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class FunctionSpecifierNode : AvrGccAstNode
    {
        public FunctionSpecifierNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        public string Specifier { get; set; }

        public override void Accept(IAvrGccAstVisitor visitor)
        {
            
        }
    }
}
