// Stand-in for the parser runtime's location type (outside code, not served by any registry):
// a start/end line and column span that hands its positions on to the served GPPG runtime's LexLocation.
namespace Babel.ParserGenerator
{
    public class LexLocation : StarodubOleg.GPPG.Runtime.LexLocation
    {
        public LexLocation(int sl, int sc, int el, int ec)
            : base(sl, sc, el, ec)
        {
        }

        public int sLin { get { return StartLine; } }
        public int sCol { get { return StartColumn; } }
        public int eLin { get { return EndLine; } }
        public int eCol { get { return EndColumn; } }

        /// <summary>
        /// The span from the start of this location to the end of the last one.
        /// </summary>
        public LexLocation Merge(LexLocation last)
        {
            return new LexLocation(sLin, sCol, last.eLin, last.eCol);
        }
    }
}
