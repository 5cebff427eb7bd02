/*
 * Preprocessor error directive node with no data of its own; Accept visits it, then its children.
 */
using Babel.ParserGenerator;

namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    public class PPErrorNode : PPNode
    {
        public PPErrorNode(LexLocation start, LexLocation end)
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
