/*
 * Declarator link for a pointer with optional type qualifiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class PointerDeclaratorNode : DeclaratorNode
    {
        public PointerDeclaratorNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            this.TypeQualifiers = new List<TypeQualifierNode>();
        }

        public List<TypeQualifierNode> TypeQualifiers { get; private set; }

        protected override String GetString()
        {
            // Example: qualifiers const and volatile give "const volatile *"; with none the text
            // is a bare "*".
            String typeQualifiers = String.Join(" ", TypeQualifiers.Select(tq => tq.Qualifier));

            if (!String.IsNullOrEmpty(typeQualifiers))
            {
                return typeQualifiers + " *";
            }
            else
            {
                return "*";
            }
        }

        /// <summary>
        /// Follows DerivedDeclarator, not Next, to the last link, so it does not depend on
        /// ReverseAndInitializeChain having run; with no derived link it returns this node.
        /// </summary>
        public DeclaratorNode GetInnermost()
        {
            DeclaratorNode current = this;
            while (current.DerivedDeclarator != null)
            {
                current = current.DerivedDeclarator;
            }
            return current;
        }
    }
}
