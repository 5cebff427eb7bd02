/*
 * Preprocessor text node holding its content in Text; Accept visits it before its children.
 */
using Babel.ParserGenerator;

namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    public class PPTextNode : PPNode
    {
        public PPTextNode(LexLocation start, LexLocation end)
            : base(start, end)
        {

        }

        public string Text { get; set; }

        public override void Accept(IPreprocessorASTVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
        }
    }
}
