/*
 * Preprocessor undef directive storing the removed name in Identifier; Accept visits it before its
 * children.
 */
using Babel.ParserGenerator;

namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    public class PPUndefNode : PPNode
    {
        public PPUndefNode(LexLocation start, LexLocation end)
            : base(start, end)
        {

        }

        public string Identifier { get; set; }

        public override void Accept(IPreprocessorASTVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
        }
    }
}
