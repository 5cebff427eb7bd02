using System;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.CodeHighlighting;
using Microsoft.VisualStudio.Text;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.LineHitCount
{
    /// <summary>
    /// Supplies per-line hit counts for one file and reports whether the editor text differs from
    /// the traced content.
    /// </summary>
    public class LineHitCountManager : ILineHitCountManager
    {
        public string FileName { get; private set; }

        public LineHitCountManager(string fileName)
        {
            FileName = fileName;
            // This is a virtual call from the constructor, so an override runs before the derived
            // class's constructor body.
            UpdateHash();
        }

        protected virtual void UpdateHash()
        {
            CodeCoveredFileState.Instance.UpdateMd5Hash(FileName);
        }

        protected virtual byte[] GetOriginalFileContentHash()
        {
            return CodeCoveredFileState.Instance.GetOriFileContentHash(FileName);
        }

        protected virtual byte[] GetCurrentFileContentHash(string fileContent)
        {
            return CodeCoveredFileState.Instance.GetFileContentHash(fileContent);
        }

        /// <summary>
        /// Gets the hit count data for a given range of lines mentioned by the parameters.
        /// the hit count values are 0 in case there is no hit for a given line.
        /// </summary>
        /// <param name="firstVisibleLine"> First visible line in the given view port. line numbers start from 1</param>
        /// <param name="lastVisibleLine">Last visible line in the given view port and should start from 1</param>
        /// <returns>array of hit count values for the given range of lines</returns>
        public uint[] GetHitCountDataForGivenRangeOfLines(int firstVisibleLine, int lastVisibleLine)
        {
            //hit count values are zero if there is no hit
            var fileCoverage = GetFileCoverage();
            // With no coverage available the result is empty, and the margin draws no glyphs.
            if (fileCoverage == null)
            {
                return new uint[0];
            }
            var hitCountValues = new uint[lastVisibleLine - firstVisibleLine + 1];
            int arrayIndex = 0;
            for (int lineNumber = firstVisibleLine; lineNumber <= lastVisibleLine; lineNumber++)
            {
                hitCountValues[arrayIndex++] = fileCoverage.GetLineHitCount(lineNumber);
            }
            return hitCountValues;
        }

        /// <summary>
        /// Gets the file coverage object.
        /// </summary>
        /// <returns></returns>
        protected virtual IFileCoverage GetFileCoverage()
        {
            // Either the service or its tracker may be absent, and both are checked before asking
            // for the file's coverage.
            if (CoverageService.Instance == null ||
                CoverageService.Instance.GetCoverageTracker() == null)
            {
                return null;
            }
            return CoverageService.Instance.GetCoverageTracker().GetFileCoverage(FileName);
        }

        public bool IsFileModified(ITextSnapshot textSnapshot)
        {
            var oriFileContentHash = GetOriginalFileContentHash();
            var curFileCotentHash = GetCurrentFileContentHash(textSnapshot.GetText());
            // Any byte difference between the two hashes counts as modified. SequenceEqual throws
            // if either hash is null.
            return !oriFileContentHash.SequenceEqual(curFileCotentHash);
        }
    }
}
