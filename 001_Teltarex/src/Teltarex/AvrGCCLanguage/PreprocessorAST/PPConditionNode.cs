/*
 * Preprocessor conditional group holding an if branch, optional else-if branches and an optional
 * else branch.
 */
using Babel.ParserGenerator;
using System.Collections.Generic;

namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    public class PPConditionNode : PPNode
    {
        public PPConditionNode(LexLocation start, LexLocation end)
            : base(start, end)
        {

        }

        public PPIfNode IfNode { get; set; }
   
        public List<PPElseOrElseIfNode> ElseIfNodes { get; set; }

        public PPElseOrElseIfNode ElseNode { get; set; }

        /// <summary>
        /// Order: this node, the if branch, each else-if, the else branch, then Children. IfNode
        /// must be set; ElseIfNodes and ElseNode may be null and are skipped.
        /// </summary>
        public override void Accept(IPreprocessorASTVisitor visitor)
        {
            visitor.Visit(this);
            IfNode.Accept(visitor);
            if (ElseIfNodes != null)
            {
                foreach (PPElseOrElseIfNode elseIfNode in ElseIfNodes)
                {
                    elseIfNode.Accept(visitor);
                }
            }
            if (ElseNode != null)
            {
                ElseNode.Accept(visitor);
            }
            base.Accept(visitor);
        }
    }
}
