/*
 * Preprocessor define directive storing the defined name in Identifier; Accept visits this node,
 * then its children in list order.
 */
using Babel.ParserGenerator;

namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    public class PPDefineNode : PPNode
    {
        public PPDefineNode(LexLocation start, LexLocation end)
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
