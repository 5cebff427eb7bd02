/*
 * Enum type specifier that also carries its member list and prints the name and members in braces.
 */
using AvrGccLanguage.Lexing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class EnumDeclarationNode : EnumSpecifierNode
    {
        public EnumDeclarationNode(ExtendedLexLocation start, ExtendedLexLocation end) : this(start, end, new List<IdentifierDeclaratorNode>())
        {
            
        }

        /// <summary>
        /// Keeps the given list instance itself, so later changes to that list show up in Members.
        /// </summary>
        public EnumDeclarationNode(ExtendedLexLocation start, ExtendedLexLocation end, List<IdentifierDeclaratorNode> members) : base(start, end)
        {
            this.Members = members;
        }

        public List<IdentifierDeclaratorNode> Members { get; private set; }

        public override String ToString()
        {
            String typeNameStr = TypeNameNode != null ? TypeNameNode.ToString() : "";
            IEnumerable<String> memberStrings = Members.Select(member => member.ToString());
            // Example: name Color with members RED and GREEN gives "enum Color { RED, GREEN }",
            // since the base text adds only "enum " when Type is unset.
            return base.ToString() + typeNameStr + " { " + String.Join(", ", memberStrings) + " }";
        }
    }
}
