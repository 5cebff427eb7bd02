/*
 * Preprocessor line directive node; Accept visits it first, then its children.
 */
using Babel.ParserGenerator;

namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    public class PPLineNode : PPNode
    {
        public PPLineNode(LexLocation start, LexLocation end)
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
