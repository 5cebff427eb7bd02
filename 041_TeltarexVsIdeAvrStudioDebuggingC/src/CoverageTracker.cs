using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
namespace Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage
{
    /// <summary>
    /// Accumulates per-file line hit counts from PC trace events raised by the coverage service.
    /// </summary>
    internal class CoverageTracker : ICoverageTracker
    {
        /// <summary>
        /// Event handler for PC Trace Data, it updates Pc Change info so that the coverage data gets updated
        /// </summary>
        /// <param name="sender">Object that fires coverage data available event</param>
        /// <param name="pcTraceDataEventArgs">Class that holds the Pc change info</param>
        private void OnPCTraceDataAvailable(object sender, PCTraceDataEventArgs pcTraceDataEventArgs)
        {
            if (pcTraceDataEventArgs == null || pcTraceDataEventArgs.TraceData == null || pcTraceDataEventArgs.TraceData.Any() == false)
            {
                return;
            }

            // Compiled lines are loaded lazily on the first trace batch, and again after Clear
            // empties the dictionary.
            if (_filesCoverage.Count == 0)
            {
                BuildCompiledLines();
            }

            List<PCChangeInfo> traceData = new List<PCChangeInfo>();
            // Add the last trace to the current list of traces to get the updated coverage data
            if (_lastPCChangeInfo != null)
            {
                // The last record of the previous batch is prepended so the range from its
                // destination to this batch's first branch source is counted; without it that span
                // would be lost at every batch boundary.
                traceData.Add(_lastPCChangeInfo);
            }
            traceData.AddRange(pcTraceDataEventArgs.TraceData);
            AddCoveredCode(traceData);
            // The list always holds at least one item here, because empty batches return early.
            _lastPCChangeInfo = traceData[traceData.Count - 1];
            OnCoverageChanged();
        }
        /// <summary>
        /// Returns true if the trace record is missed packet
        /// </summary>
        /// <param name="record">PCChangeInfo instance</param>
        /// <returns>True if the record is missed packet, else returns false</returns>
        private static bool MissedPacket(PCChangeInfo record)
        {
            // A record with both addresses zero marks lost trace data; the range before it cannot
            // be trusted.
            return record.SourceAddress == 0 && record.DestinationAddress == 0;
        }

        /// <summary>
        /// Returns  an instance of FileCoverage class, if an instance does not already exist for a given file or creates new instance
        /// </summary>
        /// <param name="file">File name for the given code location</param>
        /// <returns>FileCoverage class instance</returns>
        private FileCoverage CreateOrGetFileCoverageTracker(string file)
        {
            // Keys are full paths in a case-insensitive dictionary, so different spellings of one
            // file share a tracker. FileCoverage still keeps the name as given.
            var fileKey = Path.GetFullPath(file);

            if (!_filesCoverage.ContainsKey(fileKey))
            {
                _filesCoverage.Add(fileKey, new FileCoverage(file));
            }

            return _filesCoverage[fileKey];
        }
        /// <summary>
        /// Returns statistics for the a given code location
        /// </summary>
        /// <param name="codeLocations">Code locations for the file </param>
        /// <returns>Dictionary that contains statistics for the a given code location</returns>
        private Dictionary<string, List<CodeLocation>> BuildFileLevelStatisticsData(List<CodeLocation> codeLocations)
        {
            Dictionary<string, List<CodeLocation>> dFilesCoverage = new Dictionary<string, List<CodeLocation>>();
            foreach (CodeLocation uniqueFileLoc in codeLocations.Distinct(CodeLocationComparer.FileName))
            {
                // Check if the file is not null, otherwise it will add an entry for null, whileHandling foreach this will cause an error
                if (uniqueFileLoc.File != null)
                {
                    // Record the unique files and allocate the co-responding code locations
                    dFilesCoverage.Add(uniqueFileLoc.File, codeLocations.FindAll(loc => loc.File != null && loc.File.Equals(uniqueFileLoc.File)));
                }
            }

            return dFilesCoverage;
        }
        /// <summary>
        /// Notifies if the coverage has been changed
        /// Handles the CoverageChanged event.
        /// </summary>
        private void OnCoverageChanged()
        {
            if (CoverageChanged == null)
            {
                return;
            }
            CoverageChanged(this, null);
        }

        /// <summary>
        /// Records the lines that have been covered in a file
        /// </summary>
        /// <param name="pcChangeInfos">PCChangeInfo instance</param>
        internal void AddCoveredCode(IEnumerable<PCChangeInfo> pcChangeInfos)
        {
            // A zero destination means no known start address, so the first record, and the one
            // after a missed packet, only set the start point.
            ulong prevDestination = 0;
            foreach (var record in pcChangeInfos)
            {
                if (prevDestination != 0)
                {
                    if (MissedPacket(record))
                    {
                        prevDestination = 0;
                        continue;
                    }

                    // Code ran straight from the previous branch target up to this record's branch
                    // source, so that range is counted once.
                    var codeLocations = CodeLocationHelper.GetCodeLocations(prevDestination, record.SourceAddress);
                    AddCoveredCodeLocations(codeLocations, 1);

                    // RepeatCount above 1 means the same branch was taken repeatedly, for example
                    // a tight loop. Its body, from destination back to source, ran RepeatCount - 1
                    // more times; with a count of 5, that adds 4 hits.
                    if (record.RepeatCount > 1)
                    {
                        codeLocations = CodeLocationHelper.GetCodeLocations(record.DestinationAddress, record.SourceAddress);
                        AddCoveredCodeLocations(codeLocations, record.RepeatCount - 1);
                    }
                }

                prevDestination = record.DestinationAddress;
            }
        }

        /// <summary>
        /// Records the lines that has been covered for each line in a code location with given hit count
        /// </summary>
        /// <param name="codeLocations">Code locations for a function of a file</param>
        /// <param name="hitCount">No.of hits for trace</param>
        internal void AddCoveredCodeLocations(IEnumerable<CodeLocation> codeLocations, uint hitCount)
        {
            foreach (CodeLocation codeLocation in codeLocations)
            {
                // Locations without a source file cannot be attributed to any file.
                if (codeLocation.File == null)
                {
                    continue;
                }
                FileCoverage fileCoverage = CreateOrGetFileCoverageTracker(codeLocation.File);
                fileCoverage.AddCoveredLines(codeLocation.SLine, codeLocation.ELine, hitCount);
            }
        }

        /// <summary>
        /// ICodeLocationHelper for the current coverage tracker.
        /// </summary>
        internal virtual ICodeLocationHelper CodeLocationHelper
        {
            get
            {
                // A new helper is built on every access, which resolves the current target again.
                // The property is virtual so tests can substitute a helper.
                return new CodeLocationHelper();
            }
        }

        /// <summary>
        /// Records the compiled lines for every file that holds code
        /// </summary>
        internal void BuildCompiledLines()
        {
            // Querying 0 to uint.MaxValue asks for every mapped location, giving the compiled
            // lines of all files.
            IEnumerable<CodeLocation> allCodeLocations = CodeLocationHelper.GetCodeLocations(0, uint.MaxValue);
            foreach (var fileLocations in BuildFileLevelStatisticsData(new List<CodeLocation>(allCodeLocations)))
            {
                CreateOrGetFileCoverageTracker(fileLocations.Key).AddCompiledLines(fileLocations.Value);
            }
        }

        /// <summary>
        /// Gets the Dictionary of FileCoverage for each of the files as they get parsed
        /// Instance of Dictionary type for file coverage criteria
        /// </summary>
        private readonly Dictionary<string, FileCoverage> _filesCoverage = new Dictionary<string, FileCoverage>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Coverage Tracker Initializer
        /// </summary>
        public CoverageTracker(ICoverageService coverageService)
        {
            if (coverageService == null)
            {
                throw new ArgumentNullException("coverageService");
            }

            // The handler is never unsubscribed here, so the service keeps this tracker alive.
            coverageService.PCTraceDataAvailableEvent += OnPCTraceDataAvailable;
        }

        /// <summary>
        /// Gets the file level coverage.
        /// </summary>
        /// <param name="file"> The full file name.</param>
        /// <returns> Gets the file level coverage if the file has any code. Else null </returns>
        public IFileCoverage GetFileCoverage(string file)
        {
            // Path.GetFullPath throws on null, empty or malformed paths.
            var fileKey = Path.GetFullPath(file);

            return _filesCoverage.ContainsKey(fileKey) ? _filesCoverage[fileKey] : null;
        }
        /// <summary>
        /// Determines whether the file has been covered or not
        /// </summary>
        /// <param name="fileName">specifies the full file name including extension</param>
        /// <returns></returns>
        public bool IsFileCovered(string fileName)
        {
            var fileKey = Path.GetFullPath(fileName);
            return _filesCoverage.ContainsKey(fileKey);
        }
        /// <summary>
        /// Determines whether the line has been covered in a file or not
        /// </summary>
        /// <param name="fileName">specifies the full file name including extension</param>
        /// <param name="lineNo">specifies the line number</param>
        /// <returns></returns>
        public bool IsLineCovered(string fileName, int lineNo)
        {
            var fileKey = Path.GetFullPath(fileName);
            // fileKey is already absolute, so IsFileCovered resolving it again gives the same key.
            return IsFileCovered(fileKey) && _filesCoverage[fileKey].IsLineCovered(lineNo);
        }
        /// <summary>
        /// Removes all recorded coverage information
        /// </summary>
        public void Clear()
        {
            _lastPCChangeInfo = null;
            _filesCoverage.Clear();
            OnCoverageChanged();
        }

        /// <summary>
        /// Occurs when the code coverage data changes
        /// </summary>
        public event EventHandler CoverageChanged;

        /// <summary>
        /// Returns true if this coverage tracker holds any coverage data
        /// </summary>
        /// <returns></returns>
        public bool IsCoverageAvailable()
        {
            return _filesCoverage.Count > 0;
        }

        /// <summary>
        /// Returns the file coverage to all files
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IFileCoverage> GetAllFileCoverage()
        {
            // The sequence is lazy over the live dictionary; enumerating it while a trace event
            // adds files throws.
            return _filesCoverage.Select(fileCoverage => fileCoverage.Value);
        }
        /// <summary>
        /// Traces the Pc change info and handle it for the coverage purpose.
        /// </summary>
        private PCChangeInfo _lastPCChangeInfo;
    }
}
