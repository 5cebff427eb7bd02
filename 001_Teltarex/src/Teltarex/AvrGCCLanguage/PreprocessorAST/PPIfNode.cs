/*
 * Preprocessor if directive that stores Identifier and keeps an extra location, set only by the
 * constructor.
 */
using Babel.ParserGenerator;

namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    public class PPIfNode : PPNode
    {
        private LexLocation endOfIfLocation;

        public PPIfNode(LexLocation start, LexLocation endOfIfLocation, LexLocation end)
            : base(start, end)
        {
            // EndOfIfLocation has no setter, so this value is fixed once the node exists.
            this.endOfIfLocation = endOfIfLocation;
        }
        
        public LexLocation EndOfIfLocation
        {
            get
            {
                return this.endOfIfLocation;
            }
        }

        public string Identifier { get; set; }

        public override void Accept(IPreprocessorASTVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
        }
    }
}
