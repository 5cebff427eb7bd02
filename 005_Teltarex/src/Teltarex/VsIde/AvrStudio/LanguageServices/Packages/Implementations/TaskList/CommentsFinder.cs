/*
 * Runs a language scanner over a file or a string and yields only the comment tokens, both line
 * and block comments. One scanner, one scan state and one reused LanguageTokenInfo are shared by
 * all calls, so each Extract method resets the state and the source. Each yielded token is the
 * same object, overwritten by the next scan, so callers must read it before moving on.
 */
namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList
{
    using System.Collections.Generic;
    using System.IO;
    using LanguageServicesFactory;
    public class CommentsFinder
    {
        private ILanguageScanner scanner;
        /// <summary>
        /// Scanner state carried from token to token, reset to 0 at the start of each scan.
        /// </summary>
        private int state = 0;
        private LanguageTokenInfo tokenInfo = new LanguageTokenInfo();

        public CommentsFinder(ILanguageScanner scanner)
        {
            this.scanner = scanner;
        }

        public IEnumerable<LanguageTokenInfo> ExtractCommentsFromFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                yield break;
            }

            // The file stays open only while the enumeration runs, and it closes when the
            // enumeration ends or the enumerator is disposed.
            using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                state = 0;

                this.scanner.SetSource(fs);
                LanguageTokenInfo commentTokenInfo;
                while (null != (commentTokenInfo = GetNext()))
                {
                    yield return commentTokenInfo;
                }
            }
        }

        public IEnumerable<LanguageTokenInfo> ExtractCommentsFromText(string text)
        {
            state = 0;
            this.scanner.SetSource(text, offset: 0);

            LanguageTokenInfo commentTokenInfo;
            while (null != (commentTokenInfo = GetNext()))
            {
                yield return commentTokenInfo;
            }
        }

        internal string ExtractText(LanguageTokenInfo tokenInfo)
        {
            var text = tokenInfo.Text;
            int length = this.GetCommentPrefixLength(text);
            if (text.Length >= length)
            {
                text = text.Substring(length);

                if (this.IsMultilineComment(tokenInfo.Text) && text.EndsWith("*/"))
                {
                    return text.Substring(0, text.Length - 2);
                }
            }

            return text;
        }

        public int GetCommentPrefixLength(string text)
        {
            return scanner.GetCommentPrefixLength(text);
        }

        private bool IsMultilineComment(string text)
        {
            return text.StartsWith("/*");
        }

        private LanguageTokenInfo GetNext()
        {
            while (scanner.ScanTokenAndProvideInfoAboutIt(tokenInfo, ref state))
            {
                // Use token data here only. 
                if (tokenInfo.TokenData.Type == Microsoft.VisualStudio.Package.TokenType.LineComment
                    || tokenInfo.TokenData.Type == Microsoft.VisualStudio.Package.TokenType.Comment)
                {
                    return tokenInfo;
                }
            }
            return null;
        }
    }
}
