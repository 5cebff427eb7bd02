// Stand-in for the parser runtime's scanner base (outside code, not served by any registry):
// what a generated scanner gives the parser: the next token, its value and its location.
namespace Babel.ParserGenerator
{
    public abstract class AScanner<TValue, TSpan>
    {
        public TValue yylval;
        public TSpan yylloc;

        public abstract int yylex();

        public virtual void yyerror(string format, params object[] args)
        {
        }
    }
}
