/*
 * Preprocessor include directive; HeaderName holds the header text, and Accept visits this node,
 * then its children.
 */
using Babel.ParserGenerator;

namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    public class PPIncludeNode : PPNode
    {
        public PPIncludeNode(LexLocation start, LexLocation end)
            : base(start, end)
        {

        }

        public string HeaderName { get; set; }

        public override void Accept(IPreprocessorASTVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
        }
    }
}
