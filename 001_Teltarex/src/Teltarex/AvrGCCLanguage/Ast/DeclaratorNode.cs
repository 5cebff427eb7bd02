/*
 * Abstract declarator chain link: nodes are joined by DerivedDeclarator, then
 * ReverseAndInitializeChain sets the Next links that ToString follows.
 */
using System;
using System.Text;
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public abstract class DeclaratorNode : AvrGccAstNode
    {
        protected DeclaratorNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        internal DeclaratorNode DerivedDeclarator { get; set; }

        /// <summary>
        /// Example: A.DerivedDeclarator = B and B.DerivedDeclarator = C set B.Next = A and C.Next =
        /// B and return C; A.Next is left as it was.
        /// </summary>
        internal DeclaratorNode ReverseAndInitializeChain()
        {
            DeclaratorNode declCurrent = this.DerivedDeclarator;
            DeclaratorNode declNext = this;

            while (declCurrent != null)
            {
                declCurrent.Next = declNext;
                declNext = declCurrent;
                declCurrent = declCurrent.DerivedDeclarator;
            }

            return declNext; // Next is the head of the chain
        }

        public DeclaratorNode Next { get; private set; }

        protected abstract String GetString();

        /// <summary>
        /// Empty body, so visitors do not reach declarator nodes or their children.
        /// </summary>
        public override void Accept(IAvrGccAstVisitor visitor)
        {

        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Walks Next links from this node, so C from the example prints its own text, then
            // B's, then A's; the trailing space is trimmed.
            for (DeclaratorNode current = this; current != null; current = current.Next)
            {
                sb.Append(current.GetString() + " ");
            }

            return sb.ToString().TrimEnd();
        }
    }
}
