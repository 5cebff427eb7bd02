/*
 * Specifier for a named user type; ToString prints only TypeNameNode.Name, so TypeNameNode must be
 * set, and a null Name yields null.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class UserDefinedTypeSpecifierNode : TypeSpecifierNode
    {
        public UserDefinedTypeSpecifierNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            
        }

        public IdentifierDeclaratorNode TypeNameNode { get; set; }

        public override string ToString()
        {
            return TypeNameNode.Name;
        }
    }
}
