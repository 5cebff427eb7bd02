/*
 * Declarator link that carries a name; a null Name prints as an empty string instead of failing.
 */
using System;
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class IdentifierDeclaratorNode : DeclaratorNode
    {
        public IdentifierDeclaratorNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        public string Name { get; set; }

        protected override String GetString()
        {
            return Name ?? "";
        }
    }
}
