/*
 * Reads characters through the base scanner but skips a backslash followed by CRLF, LF or CR, so
 * the state machine sees the character after the line break; yytext strips the same sequences from
 * token text, since the buffer still holds them.
 */
using System;
using System.IO;

namespace AvrGccLanguage.PreprocessorLexing
{
    public class BackslashNewlineEscapingScanner : Scanner
    {
        public BackslashNewlineEscapingScanner()
        {
        }

        public BackslashNewlineEscapingScanner(Stream stream)
            : base(stream)
        {
        }

        public override string yytext
        {
            get
            {
                // The CRLF pass runs before the lone-CR pass, which would otherwise leave that LF
                // behind.
                return base.yytext
                    .Replace(@"\" + "\r\n", String.Empty)
                    .Replace(@"\" + "\n", String.Empty)
                    .Replace(@"\" + "\r", String.Empty);
            }
        }

        protected override void GetChr()
        {
            base.GetChr();
            if (chr == '\\')
            {
                // Example: for '\\', '\r', '\n', 'x', the calls below leave chr at 'x'.
                int lookAhead = buffer.Peek();
                if (lookAhead == '\r' || lookAhead == '\n')
                {
                    base.GetChr();

                    if (lookAhead == '\r')
                    {
                        HandleCR();
                    }

                    HandleLFIfPresent();
                }
            }
        }

        private void HandleLFIfPresent()
        {
            if (chr == '\n')
            {
                base.GetChr();
            }
        }

        private void HandleCR()
        {
            base.GetChr();
        }
    }
}
