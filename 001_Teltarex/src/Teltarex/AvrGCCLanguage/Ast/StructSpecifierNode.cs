/*
 * Type specifier for a struct; its constructor leaves Type unset, so unless Type is assigned,
 * ToString gives just "struct ".
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class StructSpecifierNode : TypeSpecifierNode
    {
        public StructSpecifierNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        public IdentifierDeclaratorNode TypeNameNode { get; set; }

        public override string ToString()
        {
            return "struct " + base.ToString();
        }
    }
}
