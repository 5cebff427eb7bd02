/*
 * Base type specifier: the protected constructor leaves Type null for subclasses, the public one
 * sets it from a name, and ToString returns Type as is, possibly null.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class TypeSpecifierNode : AvrGccAstNode
    {
        protected TypeSpecifierNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        public TypeSpecifierNode(ExtendedLexLocation start, ExtendedLexLocation end, string name) : base(start, end)
        {
            Type = name;
        }

        public string Type { get; set; }

        public override string ToString()
        {
            return Type;
        }
    }
}
