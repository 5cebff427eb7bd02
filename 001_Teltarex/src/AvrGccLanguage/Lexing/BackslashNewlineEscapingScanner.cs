/*
 * Removes backslash-newline line continuations while scanning. GetChr skips a backslash that is
 * followed by CR, LF or CRLF, and yytext removes the same sequences from the matched text.
 */
using System;

namespace AvrGccLanguage.Lexing
{
    public class BackslashNewlineEscapingScanner : Lexing.Scanner
    {
        public BackslashNewlineEscapingScanner() : base()
        {
        }

        public BackslashNewlineEscapingScanner(System.IO.Stream stream) : base(stream)
        {
        }

        public override string yytext
        {
            // The CRLF form must be removed first: if backslash-CR were removed first, the text
            // "\\\r\n" would leave a stray "\n" behind.
            get { return base.yytext.Replace(@"\" + '\r' + '\n', string.Empty).Replace(@"\" + '\n', string.Empty).Replace(@"\" + '\r', string.Empty); }
        }

        protected override void GetChr()
        {
            base.GetChr();
            if (chr == (byte)'\\')
            {
                // Peeks at the next byte without consuming it, so a backslash not followed by a
                // line break stays as it is in chr.
                int peek = buffer.Peek();
                if (peek == '\r' || peek == '\n')
                {
                    // chr is now the CR or the LF. For CRLF, HandleCR moves onto the LF and
                    // HandleLFIfPresent then steps past it.
                    base.GetChr();
                    if (peek == '\r')
                        HandleCR();
                    HandleLFIfPresent();
                }
            }
        }

        private void HandleLFIfPresent()
        {
            if (chr == '\n')
                base.GetChr();
        }

        private void HandleCR()
        {
            base.GetChr();
        }
    }
}
