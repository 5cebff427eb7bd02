/*
 * Struct type specifier that also holds member declarations and prints them in braces.
 */
using System;
using AvrGccLanguage.Lexing;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class StructDeclarationNode : StructSpecifierNode
    {
        public StructDeclarationNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            this.Members = new List<DeclarationNode>();
        }

        public List<DeclarationNode> Members { get; private set; }

        public override String ToString()
        {
            String typeNameStr = TypeNameNode != null ? TypeNameNode.ToString() : "";
            IEnumerable<String> memberStrings = Members.Select(member => member.ToString());
            // Members are separated by "; ", e.g. name Point with members "x int" and "y int"
            // gives "struct Point { x int; y int }".
            return base.ToString() + typeNameStr + " { " + String.Join("; ", memberStrings) + " }";
        }
    }
}
