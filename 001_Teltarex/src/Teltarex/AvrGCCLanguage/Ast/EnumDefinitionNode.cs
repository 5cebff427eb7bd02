/*
 * Same shape as EnumDeclarationNode: an enum specifier with a member list, printed as the name and
 * brace-enclosed members.
 */
using AvrGccLanguage.Lexing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class EnumDefinitionNode : EnumSpecifierNode
    {
        public EnumDefinitionNode(ExtendedLexLocation start, ExtendedLexLocation end) : this(start, end, new List<IdentifierDeclaratorNode>())
        {
            
        }

        /// <summary>
        /// The list passed in is stored by reference, not copied; the shorter constructor supplies
        /// a new empty list.
        /// </summary>
        public EnumDefinitionNode(ExtendedLexLocation start, ExtendedLexLocation end, List<IdentifierDeclaratorNode> members) : base(start, end)
        {
            this.Members = members;
        }

        public List<IdentifierDeclaratorNode> Members { get; private set; }

        public override String ToString()
        {
            String typeNameStr = TypeNameNode != null ? TypeNameNode.ToString() : "";
            IEnumerable<String> memberStrings = Members.Select(member => member.ToString());
            // With no name and no members this yields "enum  {  }", because the empty name and
            // empty join still sit between the fixed spaces.
            return base.ToString() + typeNameStr + " { " + String.Join(", ", memberStrings) + " }";
        }
    }
}
