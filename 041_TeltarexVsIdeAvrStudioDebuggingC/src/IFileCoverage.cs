using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage
{
    /// <summary>
    /// Coverage of a single source file: compiled lines, executed lines with hit counts, and
    /// coverage per function.
    /// </summary>
    public interface IFileCoverage
    {
        /// <summary>
        /// Name of the file that contains the code for this coverage
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// The number of times the given line number has been executed
        /// </summary>
        /// <param name="lineno"></param>
        /// <returns></returns>
        uint GetLineHitCount(int lineno);

        /// <summary>
        /// Check if the given line number has been executed
        /// </summary>
        /// <param name="lineno"></param>
        /// <returns></returns>
        bool IsLineCovered(int lineno);

        /// <summary>
        /// Check if the given line number has been compiled into the executable code
        /// </summary>
        /// <param name="lineno"></param>
        /// <returns></returns>
        bool IsLineCompiled(int lineno);

        /// <summary>
        /// Check if any Code Coverage data is available for the current file
        /// </summary>
        /// <returns></returns>
        bool IsCoverageAvailable();

        FunctionCoverage GetFunctionCoverage(string functionName);
        /// <summary>
        /// Coverage for every function in this file.
        /// </summary>
        IEnumerable<FunctionCoverage> GetAllFunctionCoverage();
    }
}
