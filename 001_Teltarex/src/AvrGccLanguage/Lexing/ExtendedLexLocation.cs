/*
 * Adds a source file name to the parser's lexer location. Merge joins two spans, and
 * ToLocationInfo copies the span and file name into the language service's LocationInfo.
 */
using Babel.ParserGenerator;

namespace AvrGccLanguage.Lexing
{
    public class ExtendedLexLocation : LexLocation, IMerge<ExtendedLexLocation>
    {
        public string Filename { get; set; }
        /// <summary>
        /// Filename stays null until it is assigned.
        /// </summary>
        public ExtendedLexLocation(int sl, int sc, int el, int ec)
            : base(sl, sc, el, ec)
        {
        }

        /// <summary>
        /// Hides the base Merge so the result keeps the file name. The name comes from this
        /// location, and last's Filename is ignored.
        /// </summary>
        public new ExtendedLexLocation Merge(ExtendedLexLocation last)
        {
            LexLocation ll = base.Merge(last);
            return new ExtendedLexLocation(ll.sLin, ll.sCol, ll.eLin, ll.eCol) { Filename = Filename };
        }

        public LanguageServicesFactory.LocationInfo ToLocationInfo()
        {
            return new LanguageServicesFactory.LocationInfo
            {
                StartLine = sLin,
                EndLine = eLin,
                StartColumn = sCol,
                EndColumn = eCol,
                FileName = Filename
            };
        }
    }
    
}
