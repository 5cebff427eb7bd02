/*
 * Turns the C lexer's output into editor token colours. Each call loads the lexer's EolState from
 * the state the editor keeps per line, scans one token with Scan, hands the new state back, and
 * maps the token to a type and colour with its start and end index. The LanguageTokenInfo overload
 * also copies the token's lines, columns and text. Reaching end of input returns false, which ends
 * the line. CppLineScanner passes true so that C++ keywords are recognised.
 */
using System.IO;
using AvrGccLanguage.Lexing;
using AvrGccLanguage.Parsing;
using LanguageServicesFactory;
using Microsoft.VisualStudio.Package;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// Colours C text: the C lexer's tokens as editor token types and colours.
    /// </summary>
    public class AvrGccLanguageScanner : ILanguageScanner, IScanner
    {
        /// <summary>
        /// The lexer variant whose GetChr can join continued lines; it is created once and reused
        /// across SetSource calls.
        /// </summary>
        private readonly BackslashNewlineEscapingScanner lexer = new BackslashNewlineEscapingScanner();

        public AvrGccLanguageScanner()
        {
        }

        /// <summary>
        /// Sets IsCpp before any source is given, so keyword lookup is fixed for this scanner's
        /// lifetime.
        /// </summary>
        protected AvrGccLanguageScanner(bool cpp)
        {
            lexer.IsCpp = cpp;
        }

        public void SetSource(string contents, int offset)
        {
            lexer.SetSource(contents, offset);
        }

        public void SetSource(Stream stream)
        {
            lexer.SetSource(new StreamReader(stream).ReadToEnd(), 0);
        }

        public int GetCommentPrefixLength(string text)
        {
            return text.StartsWith("//") || text.StartsWith("/*") ? 2 : 0;
        }

        public bool ScanTokenAndProvideInfoAboutIt(LanguageTokenInfo languageTokenInfo, ref int state)
        {
            // Reuses the caller's TokenInfo when one is present, otherwise creates one.
            var info = languageTokenInfo.TokenData ?? new TokenInfo();
            if (!ScanTokenAndProvideInfoAboutIt(info, ref state))
            {
                // At end of input nothing in languageTokenInfo is changed.
                return false;
            }
            languageTokenInfo.TokenData = info;
            languageTokenInfo.StartLineNumber = lexer.TokenLine;
            languageTokenInfo.StartColumnNumber = lexer.TokenColumn;
            languageTokenInfo.EndLineNumber = lexer.TokenEndLine;
            languageTokenInfo.EndColumnNumber = lexer.TokenEndColumn;
            languageTokenInfo.Text = lexer.yytext;
            return true;
        }

        public bool ScanTokenAndProvideInfoAboutIt(TokenInfo tokenInfo, ref int state)
        {
            // The state round-trips through the lexer: 1 means the text ended inside a block
            // comment and the next line continues it.
            lexer.EolState = state;
            int token = lexer.Scan();
            state = lexer.EolState;
            if (token == (int)Tokens.EOF)
            {
                return false;
            }

            tokenInfo.StartIndex = lexer.TokenStart;
            // EndIndex is inclusive, so it is one less than the lexer's exclusive end; "int" at
            // position 0 gives 0 to 2.
            tokenInfo.EndIndex = lexer.TokenEnd - 1;
            tokenInfo.Token = token;
            tokenInfo.Trigger = TokenTriggers.None;
            switch ((Tokens)token)
            {
                case Tokens.LEX_WHITE:
                    tokenInfo.Type = TokenType.WhiteSpace;
                    tokenInfo.Color = TokenColor.Text;
                    break;
                case Tokens.LEX_COMMENT:
                    tokenInfo.Type = TokenType.Comment;
                    tokenInfo.Color = TokenColor.Comment;
                    break;
                case Tokens.IDENTIFIER:
                case Tokens.TYPE_NAME:
                    tokenInfo.Type = TokenType.Identifier;
                    tokenInfo.Color = TokenColor.Identifier;
                    break;
                case Tokens.CONSTANT:
                    tokenInfo.Type = TokenType.Literal;
                    tokenInfo.Color = TokenColor.Number;
                    break;
                case Tokens.STRING_LITERAL:
                    tokenInfo.Type = TokenType.String;
                    tokenInfo.Color = TokenColor.String;
                    break;
                case Tokens.PREPROCESSOR:
                    tokenInfo.Type = TokenType.Keyword;
                    tokenInfo.Color = TokenColor.Keyword;
                    break;
                default:
                    // Token values between EOF and IDENTIFIER, or between TYPE_NAME and
                    // maxParseToken, count as keywords. Other values above EOF count as operators,
                    // and values below EOF as delimiters.
                    bool keyword = token > (int)Tokens.EOF && token < (int)Tokens.IDENTIFIER || token > (int)Tokens.TYPE_NAME && token < (int)Tokens.maxParseToken;
                    tokenInfo.Type = keyword ? TokenType.Keyword : token > (int)Tokens.EOF ? TokenType.Operator : TokenType.Delimiter;
                    tokenInfo.Color = keyword ? TokenColor.Keyword : TokenColor.Text;
                    // The < 128 check restricts the bracket test to single-character tokens before
                    // brace matching is requested.
                    if ("([{}])".IndexOf((char)token) >= 0 && token < 128)
                    {
                        tokenInfo.Trigger = TokenTriggers.MatchBraces;
                    }
                    break;
            }
            return true;
        }
    }

    /// <summary>
    /// Colours C++ text: C with the C++ keywords.
    /// </summary>
    public class CppLineScanner : AvrGccLanguageScanner
    {
        /// <summary>
        /// Turns on the C++ keyword table in the shared lexer.
        /// </summary>
        public CppLineScanner() : base(true)
        {
        }
    }
}
