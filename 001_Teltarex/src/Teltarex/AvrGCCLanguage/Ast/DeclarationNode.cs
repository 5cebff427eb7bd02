/*
 * Holds one declaration, a specifier node plus a list of declarators, and renders them as text
 * with the declarators first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class DeclarationNode : ExternalDeclarationNode
    {
        public DeclarationNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            this.Declarators = new List<DeclaratorNode>();
        }

        public DeclarationSpecifierNode DeclarationSpecifier { get; set; }

        public List<DeclaratorNode> Declarators { get; private set; }

        /// <summary>
        /// The base call reaches ExternalDeclarationNode.Accept, which is empty, so only this node
        /// itself is visited.
        /// </summary>
        public override void Accept(IAvrGccAstVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Example: declarators x and y with specifier text int give "x, y int"; with no
            // declarators the result is just "int", without a leading space.
            string declarators = string.Join(", ", Declarators.Select(d => d.ToString()));
            sb.Append(declarators);
            if (!string.IsNullOrEmpty(declarators))
            {
                sb.Append(" ");
            }

            // DeclarationSpecifier must be set before calling ToString, since it is dereferenced
            // here.
            sb.Append(this.DeclarationSpecifier.ToString());
            return sb.ToString();
        }
    }
}
