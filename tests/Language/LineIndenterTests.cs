/*
 * Checks the smart line indenter against an in-memory source. After an opening brace the next line
 * gets one indent level, and a closing brace moves back to the indentation of the line that opened
 * its block, whether with tabs or spaces. The source is a list of strings with four-column tabs
 * and indents. The text view is a transparent proxy that answers every call with zero and no
 * output, so no editor is needed.
 */
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;
using Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage;
using Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage.LineIndent;
using Xunit;

namespace Tests.GccLanguage
{
    public class LineIndenterTests
    {
        [Fact]
        public void LineAfterOpeningBraceIsIndentedAndClosingBraceAlignsWithIt()
        {
            var source = new Lines(false, "void f() {", "");
            // Index 1 follows a line ending in {, so with spaces it is expected to become four
            // spaces.
            new LineIndenter(source, View()).SetIndentationForNextLine(1, 0, false, false);
            Assert.Equal("    ", source.Text[1]);

            var tabbed = new Lines(true, "\tif (x) {", "\t\ty++;", "\t\t}");
            // The caret is at column 3, just after the typed }, and the brace is expected to keep
            // only the if line's single tab instead of two.
            new LineIndenter(tabbed, View()).SetIndentationForNextLine(2, 3, true, false);
            Assert.Equal("\t}", tabbed.Text[2]);
        }

        [Fact]
        public void ClosingBraceOnAnIndentedSpacesLineAlignsWithItsOpeningLine()
        {
            var source = new Lines(false, "    if (x) {", "        y++;", "        }");
            // The caret is at column 9, just after }, and the eight leading spaces are expected to
            // shrink to the if line's four.
            new LineIndenter(source, View()).SetIndentationForNextLine(2, 9, true, false);
            Assert.Equal("    }", source.Text[2]);
        }

        private static IVsTextView View()
        {
            return (IVsTextView)new NoOpProxy().GetTransparentProxy();
        }

        // The view only takes the caret position.
        private class NoOpProxy : RealProxy
        {
            public NoOpProxy() : base(typeof(IVsTextView)) { }

            public override IMessage Invoke(IMessage msg)
            {
                // Every interface call returns 0 with no out values, so position queries read as
                // zero and HRESULT calls report success.
                return new ReturnMessage(0, null, 0, null, (IMethodCallMessage)msg);
            }
        }

        private class Lines : IAvrGccSource
        {
            public readonly List<string> Text;

            public Lines(bool tabs, params string[] lines)
            {
                UseTabs = tabs;
                Text = new List<string>(lines);
            }

            public bool UseTabs { get; }
            public int TabSize => 4;
            public int IndentSize => 4;
            public IndentingStyle IndentStyle => IndentingStyle.Smart;
            public string GetLine(int index) => Text[index];
            /// <summary>
            /// Counts leading whitespace characters, not columns, so a tab counts as one.
            /// </summary>
            public int ScanToNonWhitespaceChar(int line) => Text[line].Length - Text[line].TrimStart().Length;
            /// <summary>
            /// Replaces columns 0 up to endColumn with newText and keeps the rest of the line.
            /// </summary>
            public void SetText(int line, int endColumn, string newText) => Text[line] = newText + Text[line].Substring(endColumn);
            public string GetTextUptoPosition(int line, int col) => Text[line].Substring(0, col);
            public string GetText(int line) => Text[line];
            public int GetLineTextLength(int line) => Text[line].Length;
            /// <summary>
            /// Strips leading spaces and tabs, then puts the given text in front.
            /// </summary>
            public void DetentOneLevel(int line, string text) => Text[line] = text + Text[line].TrimStart(' ', '\t');
        }
    }
}
