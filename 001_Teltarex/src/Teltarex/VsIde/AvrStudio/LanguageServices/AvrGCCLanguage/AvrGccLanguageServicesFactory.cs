using System.Collections.Generic;
using LanguageServicesFactory;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// The GCC language's scanner and parser for the language-analysis framework.
    /// </summary>
    public class AvrGccLanguageServicesFactory : ILanguageAnalysisFactory
    {
        public string Name
        {
            get { return "GCC"; }
        }

        public IEnumerable<string> Extensions
        {
            get { return new[] { ".c", ".h", ".cpp", ".hpp", ".cc", ".cxx", ".c++", ".cp" }; }
        }

        public ILanguageScanner CreateScanner()
        {
            return new AvrGccLanguageScanner();
        }

        public ILanguageParser CreateParser()
        {
            // The C parser runs on its generated tables, which this build does not hold.
            throw new System.NotSupportedException("The C parser's tables are not in the build.");
        }
    }
}
