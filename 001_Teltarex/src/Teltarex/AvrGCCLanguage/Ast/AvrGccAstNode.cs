/*
 * Base for these syntax tree nodes: converts lexer locations for AstNode and by default hands a
 * visitor to each child in order.
 */
using AvrGccLanguage.Lexing;
using LanguageServicesFactory;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public abstract class AvrGccAstNode : AstNode
    {
        protected AvrGccAstNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start.ToLocationInfo(), end.ToLocationInfo())
        {
        }

        public virtual void Accept(IAvrGccAstVisitor visitor)
        {
            // Each child is cast to AvrGccAstNode, so every entry in Children must be one.
            foreach (var node in this.Children)
            {
                ((AvrGccAstNode)node).Accept(visitor);
            }
        }
    }
}
