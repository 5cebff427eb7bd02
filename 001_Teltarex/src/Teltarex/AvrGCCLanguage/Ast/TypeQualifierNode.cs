/*
 * Type qualifier word kept as a string; its Accept is empty, so visitors skip it and any children.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class TypeQualifierNode : AvrGccAstNode
    {
        public TypeQualifierNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        public string Qualifier { get; set; }

        public override void Accept(IAvrGccAstVisitor visitor)
        {
            
        }
    }
}
