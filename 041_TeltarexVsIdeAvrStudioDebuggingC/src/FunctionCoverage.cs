using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage
{
    /// <summary>
    /// Class that holds the source code of coverage data for the given function
    /// </summary>
    public class FunctionCoverage
    {
        /// <summary>
        /// CodeLoc is the first distinct location found for the function. The two counts are summed
        /// over line ranges, so shared lines may be counted more than once.
        /// </summary>
        public CodeLocation CodeLoc;
        public int CompiledLines;
        public int CoveredLines;
    }
}
