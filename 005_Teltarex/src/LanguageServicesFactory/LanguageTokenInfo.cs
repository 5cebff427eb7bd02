/*
 * Holds one scanned token: the editor token data, start and end line and column, and text, as
 * filled in by a scanner.
 */
using Microsoft.VisualStudio.Package;

namespace LanguageServicesFactory
{
    public class LanguageTokenInfo
    {
        public TokenInfo TokenData { get; set; }
        public int StartLineNumber { get; set; }
        public int StartColumnNumber { get; set; }
        public int EndLineNumber { get; set; }
        public int EndColumnNumber { get; set; }
        public string Text { get; set; }
    }
}
