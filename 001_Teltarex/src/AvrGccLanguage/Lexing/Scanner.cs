/*
 * Splits C source text into tokens for both the parser and the editor colouriser. The current
 * character is held in chr and advanced by GetChr. Scan records where a token starts (position,
 * line, column), lets ScanToken choose its kind from the current character, then records where it
 * ends. yylex serves the parser by calling Scan until the token is below maxParseToken, then fills
 * yylval and yylloc. The colouriser calls Scan directly and passes EolState between calls, so a
 * block comment left open at the end of one scanned piece resumes as a comment in the next.
 * SetSource must run before any scanning, since it creates the buffer and primes chr.
 */
using System.Collections.Generic;
using System.IO;
using AvrGccLanguage.Parsing;
using Babel.ParserGenerator;
using ScanBuff = AvrGccLanguage.PreprocessorLexing.ScanBuff;
using StringBuff = AvrGccLanguage.PreprocessorLexing.Scanner.StringBuff;

namespace AvrGccLanguage.Lexing
{
    /// <summary>
    /// The C lexer. Characters are read through GetChr, so a subclass can join continued lines.
    /// Whitespace, comments and preprocessor lines come out as tokens above maxParseToken, which
    /// the colouriser reads and yylex skips. EolState 1 means the line ends inside a block comment.
    /// </summary>
    public class Scanner : AScanner<CodeFragment, ExtendedLexLocation>
    {
        /// <summary>
        /// The C keywords, as offered for completion.
        /// </summary>
        public static readonly string[] Keywords =
        {
            "auto", "_Bool", "break", "case", "char", "_Complex", "const", "continue", "default", "do", "double", "else", "enum",
            "extern", "float", "for", "goto", "if", "_Imaginary", "inline", "int", "long", "register", "restrict", "return",
            "short", "signed", "sizeof", "typeof", "static", "struct", "switch", "typedef", "union", "unsigned", "void",
            "volatile", "while", "__attribute__", "asm"
        };

        /// <summary>
        /// Maps GNU alternate spellings to the tokens of their standard keywords; __extension__ is
        /// lexed as ATTRIBUTE. The static constructor adds every entry of Keywords, so ScanWord
        /// finds both sets in this one table.
        /// </summary>
        private static readonly Dictionary<string, Tokens> CKeywords = new Dictionary<string, Tokens>
        {
            { "__inline__", Tokens.INLINE }, { "__inline", Tokens.INLINE }, { "__restrict__", Tokens.RESTRICT },
            { "__typeof__", Tokens.TYPEOF }, { "__asm__", Tokens.ASM }, { "__volatile__", Tokens.VOLATILE },
            { "__const", Tokens.CONST }, { "__signed__", Tokens.SIGNED }, { "__extension__", Tokens.ATTRIBUTE }
        };

        /// <summary>
        /// Consulted by ScanWord only when IsCpp is set; the static constructor adds further
        /// entries built from token names.
        /// </summary>
        private static readonly Dictionary<string, Tokens> CppKeywords = new Dictionary<string, Tokens>
        {
            { "bool", Tokens.BOOLK }, { "bad_cast", Tokens.BAD_CAST }, { "bad_typeid", Tokens.BAD_TYPEID }, { "wchar_t", Tokens.WCHAR_T },
            { "reinterpret_cast", Tokens.REINTERPRET_CAST }, { "static_cast", Tokens.STATIC_CAST }, { "const_cast", Tokens.CONST_CAST },
            { "dynamic_cast", Tokens.DYNAMIC_CAST }, { "type_info", Tokens.TYPE_INFO }, { "__except", Tokens.EXCEPT }, { "__finally", Tokens.FINALLY }
        };

        /// <summary>
        /// Parallel to OperatorTokens: entry i here lexes as entry i there. The three-character
        /// operators come first so that "&gt;&gt;=" is tried before "&gt;&gt;"; in the other order
        /// "&gt;&gt;" would match and leave "=" as a separate token.
        /// </summary>
        private static readonly string[] Operators =
        {
            ">>=", "<<=", "+=", "-=", "*=", "/=", "%=", "&=", "^=", "|=", ">>", "<<", "++", "--", "->", "&&", "||", "<=", ">=", "==", "!="
        };

        /// <summary>
        /// Must keep the same length and order as Operators, because ScanOperator indexes both
        /// arrays with the same i.
        /// </summary>
        private static readonly Tokens[] OperatorTokens =
        {
            Tokens.RIGHT_ASSIGN, Tokens.LEFT_ASSIGN, Tokens.ADD_ASSIGN, Tokens.SUB_ASSIGN, Tokens.MUL_ASSIGN, Tokens.DIV_ASSIGN,
            Tokens.MOD_ASSIGN, Tokens.AND_ASSIGN, Tokens.XOR_ASSIGN, Tokens.OR_ASSIGN, Tokens.RIGHT_OP, Tokens.LEFT_OP, Tokens.INC_OP,
            Tokens.DEC_OP, Tokens.PTR_OP, Tokens.AND_OP, Tokens.OR_OP, Tokens.LE_OP, Tokens.GE_OP, Tokens.EQ_OP, Tokens.NE_OP
        };

        /// <summary>
        /// Fills the keyword tables. Enum.Parse throws if a Tokens member is missing, so each entry
        /// of Keywords needs a Tokens member with its upper-case name.
        /// </summary>
        static Scanner()
        {
            foreach (string keyword in Keywords)
            {
                // Examples: "_Bool" becomes "BOOL", "int" becomes "INT", and "__attribute__"
                // becomes "ATTRIBUTE__", which the next line maps to Tokens.ATTRIBUTE by hand.
                string name = keyword.TrimStart('_').ToUpperInvariant();
                // Uses indexer assignment, so a name already in the table is overwritten instead
                // of throwing.
                CKeywords[keyword] = name == "ATTRIBUTE__" ? Tokens.ATTRIBUTE : (Tokens)System.Enum.Parse(typeof(Tokens), name);
            }
            foreach (Tokens token in new[] { Tokens.CLASS, Tokens.CATCH, Tokens.DELETE, Tokens.EXPLICIT, Tokens.FALSE, Tokens.FRIEND,
                Tokens.MUTABLE, Tokens.NAMESPACE, Tokens.NEW, Tokens.OPERATOR, Tokens.PUBLIC, Tokens.PRIVATE, Tokens.PROTECTED,
                Tokens.TEMPLATE, Tokens.THIS, Tokens.THROW, Tokens.TRUE, Tokens.TRY, Tokens.TYPEID, Tokens.TYPENAME, Tokens.USING, Tokens.VIRTUAL })
            {
                // For example, Tokens.NAMESPACE is stored under "namespace".
                CppKeywords[token.ToString().ToLowerInvariant()] = token;
            }
        }

        protected ScanBuff buffer;
        /// <summary>
        /// An int rather than a char, so it can also hold ScanBuff.EOF.
        /// </summary>
        protected int chr;
        private int length;
        /// <summary>
        /// Line count. The first GetChr in SetSource sets it to 1, so lines are numbered from 1.
        /// </summary>
        private int lNum;
        /// <summary>
        /// Buffer position where the current line starts; columns are computed as a position minus
        /// this value.
        /// </summary>
        private int lineStart;
        private int tokPos, tokEPos, tokLin, tokCol, tokELin, tokECol;
        /// <summary>
        /// Stays true from a newline until the first non-whitespace token on the line; ScanToken
        /// uses it to decide whether '#' opens a preprocessor line.
        /// </summary>
        private bool atLineStart;

        /// <summary>
        /// Whether C++ keywords are keywords.
        /// </summary>
        public bool IsCpp { get; set; }

        /// <summary>
        /// Tells a typedef name from an identifier: (name, line, column).
        /// </summary>
        internal System.Func<string, int, int, bool> TypeNamePredicate { get; set; }

        public int EolState { get; set; }

        public Scanner()
        {
        }

        public Scanner(Stream stream)
        {
            // Reads the whole stream and scans it from position 0.
            SetSource(new StreamReader(stream).ReadToEnd(), 0);
        }

        public void SetSource(string source, int offset)
        {
            buffer = new StringBuff(source);
            buffer.Pos = offset;
            length = source.Length;
            lNum = 0;
            chr = '\n';
            GetChr();
            // Overrides the line start set by GetChr, so columns on the first line count from the
            // start of source even when offset is past it.
            lineStart = 0;
            atLineStart = true;
        }

        protected virtual void GetChr()
        {
            // The newline test applies to the character being left behind, so the line count and
            // line start only move once the character after '\n' is read.
            bool newLine = chr == '\n';
            chr = buffer.Read();
            if (newLine)
            {
                lNum++;
                atLineStart = true;
                lineStart = buffer.ReadPos;
            }
        }

        public virtual string yytext
        {
            get { return buffer.GetString(tokPos, tokEPos); }
        }

        public int TokenStart { get { return tokPos; } }

        public int TokenEnd { get { return tokEPos; } }

        public int TokenLine { get { return tokLin; } }

        public int TokenColumn { get { return tokCol; } }

        public int TokenEndLine { get { return tokELin; } }

        public int TokenEndColumn { get { return tokECol; } }

        private bool AtEnd
        {
            // True at EOF or once the read position reaches the text length; every consuming loop
            // checks it first.
            get { return chr == ScanBuff.EOF || buffer.ReadPos >= length; }
        }

        public override int yylex()
        {
            int token;
            // Skips whitespace, comments and preprocessor lines, which have values at or above
            // maxParseToken, so the parser only ever sees grammar tokens.
            do
            {
                token = Scan();
            }
            while (token >= (int)Tokens.maxParseToken);

            yylval.str = yytext;
            yylloc = new ExtendedLexLocation(tokLin, tokCol, tokELin, tokECol);
            return token;
        }

        /// <summary>
        /// The next token, whitespace and comments included.
        /// </summary>
        public int Scan()
        {
            tokPos = buffer.ReadPos;
            tokLin = lNum;
            // Column is the distance from the current line's start.
            tokCol = tokPos - lineStart;
            int token = AtEnd ? (int)Tokens.EOF : ScanToken();
            // At the end the read position can lie past the text, so it is clamped to the length
            // to keep the token end inside the text.
            tokEPos = AtEnd ? System.Math.Min(buffer.ReadPos, length) : buffer.ReadPos;
            tokELin = lNum;
            tokECol = tokEPos - lineStart;
            return token;
        }

        private int ScanToken()
        {
            if (EolState == 1)
            {
                return ScanBlockComment();
            }

            // Captured before whitespace is handled. Whitespace returns without clearing the flag,
            // so in "   #define" the '#' still counts as being at the start of the line.
            bool lineStartToken = atLineStart;
            if (chr == ' ' || chr == '\t' || chr == '\r' || chr == '\n' || chr == '\f' || chr == '\v')
            {
                // Uses char.IsWhiteSpace, which accepts more characters than the entry test; a
                // newline is consumed here, so GetChr moves the line count.
                while (!AtEnd && char.IsWhiteSpace((char)chr))
                {
                    GetChr();
                }
                return (int)Tokens.LEX_WHITE;
            }
            // Any visible token clears the flag, so a '#' later on the same line is lexed through
            // ScanOperator.
            atLineStart = false;

            if (chr == '/' && buffer.Peek() == '*')
            {
                GetChr();
                GetChr();
                return ScanBlockComment();
            }
            // && binds tighter than ||. Both a line comment and a preprocessor line stop before
            // the '\n', leaving the newline for the next whitespace token so the start-of-line
            // flag is set again.
            if (chr == '/' && buffer.Peek() == '/' || chr == '#' && lineStartToken)
            {
                int token = chr == '#' ? (int)Tokens.PREPROCESSOR : (int)Tokens.LEX_COMMENT;
                while (!AtEnd && chr != '\n')
                {
                    GetChr();
                }
                return token;
            }
            if (char.IsLetter((char)chr) || chr == '_')
            {
                return ScanWord();
            }
            // A number starts with a digit, or with '.' followed by a digit, as in ".5".
            if (char.IsDigit((char)chr) || chr == '.' && char.IsDigit((char)buffer.Peek()))
            {
                // Takes letters, digits, '.' and '_', plus a sign directly after e, E, p or P. For
                // "1e-3", '1' then 'e' are taken, '-' is accepted because LastChar is 'e', and
                // then '3' is taken, giving one CONSTANT.
                while (!AtEnd && (char.IsLetterOrDigit((char)chr) || chr == '.' || chr == '_'
                                  || (chr == '+' || chr == '-') && "eEpP".IndexOf(LastChar()) >= 0))
                {
                    GetChr();
                }
                return (int)Tokens.CONSTANT;
            }
            if (chr == '"' || chr == '\'')
            {
                int quote = chr;
                GetChr();
                // Stops at the matching quote, at a newline, or at the end of text, so an
                // unterminated literal ends with its line.
                while (!AtEnd && chr != quote && chr != '\n')
                {
                    if (chr == '\\')
                    {
                        // Skips the character after a backslash, so \" or \' does not close the
                        // literal.
                        GetChr();
                    }
                    GetChr();
                }
                // The closing quote is consumed only when one was found; an unterminated literal
                // runs up to its newline.
                if (chr == quote)
                {
                    GetChr();
                }
                // A character literal such as 'a' is a CONSTANT, not a string.
                return quote == '"' ? (int)Tokens.STRING_LITERAL : (int)Tokens.CONSTANT;
            }
            if (chr == '.' && buffer.Peek() == '.')
            {
                GetChr();
                GetChr();
                if (chr == '.')
                {
                    GetChr();
                    return (int)Tokens.ELLIPSIS;
                }
                return '.';
            }
            // Any character not handled above is tried as an operator.
            return ScanOperator();
        }

        /// <summary>
        /// Returns the character just before chr, or a space when the buffer returns no text.
        /// </summary>
        private char LastChar()
        {
            string text = buffer.GetString(buffer.ReadPos - 1, buffer.ReadPos);
            return text.Length == 0 ? ' ' : text[0];
        }

        private int ScanBlockComment()
        {
            EolState = 1;
            while (!AtEnd)
            {
                if (chr == '*' && buffer.Peek() == '/')
                {
                    GetChr();
                    GetChr();
                    EolState = 0;
                    break;
                }
                GetChr();
            }
            return (int)Tokens.LEX_COMMENT;
        }

        /// <summary>
        /// Looks words up in order: the C table, then the C++ table only when IsCpp is set, then
        /// TypeNamePredicate at the word's starting line and column; anything else is an
        /// IDENTIFIER.
        /// </summary>
        private int ScanWord()
        {
            int start = buffer.ReadPos;
            int line = lNum;
            int col = start - lineStart;
            while (!AtEnd && (char.IsLetterOrDigit((char)chr) || chr == '_'))
            {
                GetChr();
            }
            string word = buffer.GetString(start, buffer.ReadPos);
            Tokens token;
            if (CKeywords.TryGetValue(word, out token) || IsCpp && CppKeywords.TryGetValue(word, out token))
            {
                return (int)token;
            }
            if (TypeNamePredicate != null && TypeNamePredicate(word, line, col))
            {
                return (int)Tokens.TYPE_NAME;
            }
            return (int)Tokens.IDENTIFIER;
        }

        /// <summary>
        /// Consumes the first character and returns the token for the first Operators entry whose
        /// characters match. For "&gt;&gt;=", it matches "&gt;&gt;" against first and chr, checks
        /// '=' with Peek, then consumes both.
        /// </summary>
        private int ScanOperator()
        {
            int first = chr;
            GetChr();
            for (int i = 0; i < Operators.Length; i++)
            {
                string op = Operators[i];
                if (op[0] != first || op[1] != chr || op.Length == 3 && buffer.Peek() != op[2])
                {
                    continue;
                }
                GetChr();
                if (op.Length == 3)
                {
                    GetChr();
                }
                return (int)OperatorTokens[i];
            }
            // With no match, only the first character is consumed, and its character code is
            // returned as the token, so a single '+' comes back as '+'.
            return first;
        }
    }
}
