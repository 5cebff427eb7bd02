using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage
{
    /// <summary>
    /// Stores line level coverage for a source file
    /// </summary>
    public class FileCoverage : IFileCoverage
    {
        /// <summary>
        /// Constructor for FileCoverage
        /// </summary>
        /// <param name="file">Full file name</param>
        public FileCoverage(string file)
        {
            _fileName = file;
        }

        /// <summary>
        /// Returns fileName
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
        }
        /// <summary>
        /// Returns the number of hits for a line, returns 0 if not hit
        /// </summary>
        /// <param name="lineno">Line number</param>
        /// <returns>Returns the number of hits for a line, returns 0 if not hit</returns>
        public uint GetLineHitCount(int lineno)
        {
            // A line can be covered yet not compiled, because covered lines come from trace ranges
            // and are never checked against _linesCompiled.
            return !_linesCovered.ContainsKey(lineno) ? 0 : _linesCovered[lineno];
        }
        /// <summary>
        /// Gets the IsLineCovered.
        /// </summary>
        public bool IsLineCovered(int lineno)
        {
            return _linesCovered.ContainsKey(lineno);
        }
        /// <summary>
        /// Determines whether the line is compiled
        /// </summary>
        /// <param name="lineno">Line number</param>
        /// <returns>True if line is compiled else returns false</returns>
        public bool IsLineCompiled(int lineno)
        {
            return _linesCompiled.Contains(lineno);
        }
        /// <summary>
        /// Determines whether the coverage is available or not
        /// </summary>
        /// <returns>True if the coverage data is available else returns false</returns>
        public bool IsCoverageAvailable()
        {
            return _linesCovered.Count > 0;
        }
        /// <summary>
        /// Returns the coverage data(compiled and covered lines no.) for a function.
        /// </summary>
        /// <param name="functionName">Specifies the function name</param>
        /// <returns>Function coverage if there is any code; null otherwise </returns>
        public FunctionCoverage GetFunctionCoverage(string functionName)
        {
            // Distinct by line range drops duplicate ranges. Overlapping but unequal ranges are
            // still counted twice below.
            IEnumerable<CodeLocation> distinctFunctionLocs = _compiledCodeLocations.FindAll(cl => cl.Function == functionName).Distinct(CodeLocationComparer.LineNumber);

            if (!distinctFunctionLocs.Any())
            {
                return null;
            }

            var functionCoverage = new FunctionCoverage
                                       {
                                           CodeLoc = distinctFunctionLocs.First(),
                                       };

            foreach (var codeLocation in distinctFunctionLocs)
            {
                // The loop does not swap reversed ranges, so a location with ELine below SLine
                // adds nothing here, unlike AddCompiledLine.
                for (int lineno = codeLocation.SLine; lineno <= codeLocation.ELine; lineno++)
                {
                    functionCoverage.CompiledLines++;
                    functionCoverage.CoveredLines += IsLineCovered(lineno) ? 1 : 0;
                }
            }

            return functionCoverage;
        }
        /// <summary>
        /// Gets the coverage for all functions in the file
        /// </summary>
        /// <returns>IEnumerable of all functions coverage</returns>
        public IEnumerable<FunctionCoverage> GetAllFunctionCoverage()
        {
            // Each function name appears once; a null function name, if present, is passed to
            // GetFunctionCoverage like any other.
            return _compiledCodeLocations.Distinct(CodeLocationComparer.FunctionName).Select(cl => cl.Function).Select(GetFunctionCoverage);
        }
        private static void AlignStartAndEndLine(ref int startLine, ref int endLine)
        {
            // Reversed ranges are swapped, so a range of 12 to 10 becomes 10 to 12.
            if (endLine >= startLine)
            {
                return;
            }

            int tempInt = startLine;
            startLine = endLine;
            endLine = tempInt;
        }
        /// <summary>
        /// Assigns line hit count as 1 by default
        /// </summary>
        internal void AddCoveredLines(int startLine, int endLine)
        {
            AddCoveredLines(startLine, endLine, 1);
        }
        /// <summary>
        /// Adds covered line
        /// </summary>
        /// <param name="startLine">Specifies the start line</param>
        /// <param name="endLine">Specifies the end line</param>
        /// <param name="hitCount">Specifies the hit count</param>
        internal void AddCoveredLines(int startLine, int endLine, uint hitCount)
        {
            AlignStartAndEndLine(ref startLine, ref endLine);
            for (int lineno = startLine; lineno <= endLine; lineno++)
            {
                AddCoveredLine(lineno, hitCount);
            }
        }

        /// <summary>
        /// Adds covered line for a line
        /// </summary>
        /// <param name="lineno">Specifies the line</param>
        internal void AddCoveredLine(int lineno)
        {
            AddCoveredLine(lineno, 1);
        }
        /// <summary>
        /// Adds covered line for a line
        /// </summary>
        /// <param name="lineno">Specifies the line</param>
        /// <param name="hitcount">Specifies the hit count</param>
        internal void AddCoveredLine(int lineno, uint hitcount)
        {
            if (_linesCovered.ContainsKey(lineno))
            {
                // A sum above uint.MaxValue wraps around, since the code runs unchecked by
                // default.
                _linesCovered[lineno] += hitcount;
            }
            else
            {
                _linesCovered.Add(lineno, hitcount);
            }
        }
        /// <summary>
        /// Adds code location
        /// </summary>
        /// <param name="codeLocation">Code location instance</param>
        internal void AddCompiledLine(CodeLocation codeLocation)
        {
            int startLine = codeLocation.SLine;
            int endLine = codeLocation.ELine;

            AlignStartAndEndLine(ref startLine, ref endLine);
            for (int lineno = startLine; lineno <= endLine; lineno++)
            {
                // The HashSet absorbs lines shared by several locations, but the location itself
                // is always appended, duplicates included.
                _linesCompiled.Add(lineno);
            }

            _compiledCodeLocations.Add(codeLocation);
        }
        /// <summary>
        /// Adds multiple CodeLocation instances
        /// </summary>
        /// <param name="codeLocation">List of code location instances</param>
        internal void AddCompiledLines(List<CodeLocation> codeLocation)
        {
            foreach (var loc in codeLocation)
            {
                AddCompiledLine(loc);
            }
        }
        /// <summary>
        /// Dictionary containing the no. of hits for each line
        /// Key : line number, Value : number of hits
        /// </summary>
        private readonly Dictionary<int, uint> _linesCovered = new Dictionary<int, uint>();
        /// <summary>
        /// Hashset that contains the executable lines
        /// </summary>
        private readonly HashSet<int> _linesCompiled = new HashSet<int>();
        /// <summary>
        /// List of compiled code locations which is used for finding compiled lines for functions
        /// </summary>
        private readonly List<CodeLocation> _compiledCodeLocations = new List<CodeLocation>();
        /// <summary>
        /// Specifies the file name
        /// </summary>
        private readonly string _fileName;
    }
}
