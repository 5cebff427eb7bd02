/*
 * Preprocessor node for a null directive; Accept visits it before its children.
 */
using Babel.ParserGenerator;

namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    public class PPNullDirectiveNode : PPNode
    {
        public PPNullDirectiveNode(LexLocation start, LexLocation end)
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
