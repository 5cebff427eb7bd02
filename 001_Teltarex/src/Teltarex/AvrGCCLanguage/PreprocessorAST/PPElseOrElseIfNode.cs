/*
 * Preprocessor else or else-if branch; Accept visits this node first, then each child.
 */
using Babel.ParserGenerator;

namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    public class PPElseOrElseIfNode : PPNode
    {
        public PPElseOrElseIfNode(LexLocation start, LexLocation end)
            : base(start, end)
        {

        }

        public override void Accept(IPreprocessorASTVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
        }
    }
}
