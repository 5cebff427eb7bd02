/*
 * Describes one language by name and file extensions and creates its scanner and parser.
 */
using System.Collections.Generic;

namespace LanguageServicesFactory
{
    public interface ILanguageAnalysisFactory
    {
        ILanguageScanner CreateScanner();

        string Name { get; }
        IEnumerable<string> Extensions { get; }
        ILanguageParser CreateParser();
    }
}
