/*
 * Builds F1 help keywords from plain text. GetHelpKeywordsWithoutSpan reads the caret's line and
 * widens from the caret column in both directions over letters, digits and underscores. When the
 * caret touches no word, it returns either the trimmed line or an empty string, as the flag
 * chooses.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// F1 keywords for a caret with no selection: the word around it, or else its line.
    /// </summary>
    internal static class VsLanguageContextProviderHelper
    {
        public static string GetHelpKeywordsWithoutSpan(IVsTextLines buffer, TextSpan span, bool useLineWhenNoWord)
        {
            int length;
            string line;
            buffer.GetLengthOfLine(span.iStartLine, out length);
            // An unreadable line gives an empty keyword.
            if (buffer.GetLineText(span.iStartLine, 0, span.iStartLine, length, out line) != VSConstants.S_OK || line == null)
            {
                return string.Empty;
            }

            // Clamps the caret to the line length, so a caret past the end still searches back
            // from the last character.
            int start = System.Math.Min(span.iStartIndex, line.Length);
            int end = start;
            // For "x = foo_bar;" with the caret at 6, start walks back to 4 and end forward to 11,
            // giving "foo_bar"; a caret just after the word finds it too.
            while (start > 0 && IsWordChar(line[start - 1]))
            {
                start--;
            }
            while (end < line.Length && IsWordChar(line[end]))
            {
                end++;
            }

            if (end > start)
            {
                return line.Substring(start, end - start);
            }
            return useLineWhenNoWord ? line.Trim() : string.Empty;
        }

        public static string GetHelpKeywordWithoutDevice(string token)
        {
            // Null becomes an empty string; other text only has surrounding whitespace trimmed.
            return token == null ? string.Empty : token.Trim();
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }
    }
}
