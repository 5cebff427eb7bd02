using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// A GCC source buffer, with the text access and indent settings the smart indenter reads.
    /// </summary>
    public class AvrGccSource : Source, IAvrGccSource
    {
        public AvrGccSource(LanguageService service, IVsTextLines textLines, Colorizer colorizer)
            : base(service, textLines, colorizer)
        {
        }

        private LanguagePreferences Preferences
        {
            get { return LanguageService.Preferences; }
        }

        public bool UseTabs { get { return Preferences.InsertTabs; } }

        public int TabSize { get { return Preferences.TabSize; } }

        public int IndentSize { get { return Preferences.IndentSize; } }

        public IndentingStyle IndentStyle { get { return Preferences.IndentStyle; } }

        public string GetTextUptoPosition(int line, int col)
        {
            return GetText(line, 0, line, col);
        }

        public string GetText(int Line)
        {
            return GetLine(Line);
        }

        public int GetLineTextLength(int Line)
        {
            return GetLineLength(Line);
        }

        public void SetText(int line, int endColumn, string newText)
        {
            SetText(line, 0, line, endColumn, newText);
        }

        /// <summary>
        /// Gives the line the indentation text in place of its own leading whitespace.
        /// </summary>
        public void DetentOneLevel(int line, string text)
        {
            string current = GetLine(line);
            SetText(line, 0, line, current.Length - current.TrimStart(' ', '\t').Length, text);
        }

        /// <summary>
        /// The text of the token under the given position, up to that position.
        /// </summary>
        public string GetTokenText(int line, int col)
        {
            TokenInfo info = GetTokenInfo(line, col);
            if (info.EndIndex < info.StartIndex || col <= info.StartIndex)
            {
                return string.Empty;
            }
            return GetText(line, info.StartIndex, line, col);
        }
    }
}
