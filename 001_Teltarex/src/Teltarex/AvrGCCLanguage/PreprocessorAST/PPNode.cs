/*
 * Abstract preprocessor tree node with start and end locations and a child list.
 */
using Babel.ParserGenerator;
using System.Collections.Generic;

namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    public abstract class PPNode
    {
        protected PPNode()
        {
            this.Children = new List<PPNode>();
        }

        protected PPNode(LexLocation start, LexLocation end)
            : this()
        {
            this.Start = start;
            this.End = end;
        }

        public LexLocation Start { get; set; }
        public LexLocation End { get; set; }

        public List<PPNode> Children { get; set; }

        /// <summary>
        /// Visits children only, not this node, so subclasses call visitor.Visit(this) before this;
        /// a null Children list, possible since the setter is public, ends the walk.
        /// </summary>
        public virtual void Accept(IPreprocessorASTVisitor visitor)
        {
            if (this.Children == null)
            {
                return;
            }

            foreach (var child in this.Children)
            {
                child.Accept(visitor);
            }
        }
    }
}
