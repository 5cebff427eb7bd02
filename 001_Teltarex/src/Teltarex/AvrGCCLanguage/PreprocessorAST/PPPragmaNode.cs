using Babel.ParserGenerator;

namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    public class PPPragmaNode : PPNode
    {
        public PPPragmaNode(LexLocation start, LexLocation end)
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
