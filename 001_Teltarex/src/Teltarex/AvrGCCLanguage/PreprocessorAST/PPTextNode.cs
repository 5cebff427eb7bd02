using Babel.ParserGenerator;

namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    /// <summary>
    /// No Accept override: this node gets no Visit call, and only its Children are walked.
    /// </summary>
    public class PPTextNode : PPNode
    {
        public PPTextNode(LexLocation start, LexLocation end)
            : base(start, end)
        {

        }

        public string Text { get; set; }
    }
}
