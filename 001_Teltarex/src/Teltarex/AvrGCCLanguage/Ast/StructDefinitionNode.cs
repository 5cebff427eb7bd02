/*
 * Struct specifier with member declarations, rendered the same way as StructDeclarationNode.
 */
using System;
using AvrGccLanguage.Lexing;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class StructDefinitionNode : StructSpecifierNode
    {
        public StructDefinitionNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            this.Members = new List<DeclarationNode>();
        }

        public List<DeclarationNode> Members { get; private set; }

        public override String ToString()
        {
            String typeNameStr = TypeNameNode != null ? TypeNameNode.ToString() : "";
            IEnumerable<String> memberStrings = Members.Select(member => member.ToString());
            // Each member uses DeclarationNode.ToString, which needs its DeclarationSpecifier set;
            // an unnamed struct with no members gives "struct  {  }".
            return base.ToString() + typeNameStr + " { " + String.Join("; ", memberStrings) + " }";
        }
    }
}
