/*
 * Checks the GCC language scanner's colouring of one line and the state it carries to the next. A
 * line that ends inside an open block comment must finish with state 1. The next line must then
 * scan as comment up to the closing mark and return state 0. The test also checks that identifier
 * listing skips comment text.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Package;
using Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage;
using Xunit;

namespace Tests.GccLanguage
{
    public class ColouringTests
    {
        [Fact]
        public void LineIsColouredAndAnOpenCommentCarriesToTheNextLine()
        {
            var scanner = new AvrGccLanguageScanner();
            int state = 0;
            var colours = new List<string>();
            scanner.SetSource("unsigned x = 0x1F; /* a", 0);
            var info = new TokenInfo();
            // Spans are inclusive start and end columns, so 0x1F covers columns 13 to 16;
            // whitespace tokens are dropped.
            while (scanner.ScanTokenAndProvideInfoAboutIt(info, ref state))
            {
                if (info.Type != TokenType.WhiteSpace)
                    colours.Add(info.Color + ":" + info.StartIndex + "-" + info.EndIndex);
            }
            Assert.Equal(new[] { "Keyword:0-7", "Identifier:9-9", "Text:11-11", "Number:13-16", "Text:17-17", "Comment:19-22" }, colours);
            Assert.Equal(1, state);

            scanner.SetSource("b */ x", 0);
            Assert.True(scanner.ScanTokenAndProvideInfoAboutIt(info, ref state));
            Assert.Equal(TokenColor.Comment, info.Color);
            Assert.Equal(3, info.EndIndex);
            Assert.Equal(0, state);
            Assert.Equal(new[] { "x" }, new AvrGccLanguageService().GetIdentifiers("/* y */ x"));
        }
    }
}
