using System.IO;


namespace LanguageServicesFactory
{
    /// <summary>
    /// The ref state follows the MPF IScanner pattern. It carries the scanner's state from one call
    /// to the next.
    /// </summary>
    public interface ILanguageScanner
    {
        /// <summary>
        /// Scans the next token and fills the given LanguageTokenInfo with
        /// details about the token.
        /// </summary>
        bool ScanTokenAndProvideInfoAboutIt(LanguageTokenInfo languageTokenInfo, ref int state);

        void SetSource(string contents, int offset);

        void SetSource(Stream stream);

        int GetCommentPrefixLength(string text);
    }

    
}
