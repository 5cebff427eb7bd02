/*
 * Type specifier for an enum; its constructor leaves Type unset, so unless Type is assigned,
 * ToString gives just "enum ".
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class EnumSpecifierNode : TypeSpecifierNode
    {
        public EnumSpecifierNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        public IdentifierDeclaratorNode TypeNameNode { get; set; }

        public override string ToString()
        {
            return "enum " + base.ToString();
        }
    }
}
