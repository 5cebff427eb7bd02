/*
 * Base expression node; BaseNode links nodes one way, and ReverseChain adds Next links the other
 * way and returns the new head.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast.Expressions
{
    public class ExpressionNode : AvrGccAstNode
    {
        public ExpressionNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        internal ExpressionNode BaseNode { get; set; }

        public ExpressionNode Next { get; set; }

        /// <summary>
        /// Example: A.BaseNode = B and B.BaseNode = C set B.Next = A and C.Next = B and return C;
        /// A.Next is not touched.
        /// </summary>
        internal ExpressionNode ReverseChain()
        {
            ExpressionNode current;
            ExpressionNode next;

            current = this;
            next = this.BaseNode;
            while (next != null)
            {
                next.Next = current;
                current = next;
                next = next.BaseNode;
            }
            return current; // Next is the head of the chain
        }
    }
}
