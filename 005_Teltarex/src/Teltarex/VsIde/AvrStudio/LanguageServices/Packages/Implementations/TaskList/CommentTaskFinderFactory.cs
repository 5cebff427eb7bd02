/*
 * Builds a CommentTaskFinder for a language chosen by content type or file extension, wrapping
 * that language's scanner in a CommentsFinder. It returns null when there is no language factory
 * or no scanner, so callers must check for null before use.
 */
namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList
{
    using LanguageServicesFactory;

    public static class CommentTaskFinderFactory
    {
        internal static CommentTaskFinder CreateByContentType(string contentType)
        {
            var factory = LanguageAnalysisAbstractFactory.CreateLanguageAnalysisFactoryByContentType(contentType);
            return CreateCommentTaskFinder(factory);
        }

        internal static CommentTaskFinder CreateByFileExtension(string extension)
        {
            var factory = LanguageAnalysisAbstractFactory.CreateLanguageAnalysisFactoryByFileExtension(extension);
            return CreateCommentTaskFinder(factory);
        }

        private static CommentTaskFinder CreateCommentTaskFinder(ILanguageAnalysisFactory languageFactory)
        {
            // FileCommentTaskTokensAnalyzer treats a null result as a signal to skip the file.
            if (languageFactory == null)
            {
                return null;
            }

            var scanner = languageFactory.CreateScanner();
            if (scanner == null)
            {
                return null;
            }

            var commentsExtractor = new CommentsFinder(scanner);
            return new CommentTaskFinder(commentsExtractor);
        }
    }
}
