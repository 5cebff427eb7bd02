/*
 * Declares per-file and per-line coverage queries, a reset, and an event raised whenever the
 * coverage changes.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage
{
    using System;
    using System.Collections.Generic;

    public interface ICoverageTracker
    {
        IFileCoverage GetFileCoverage(string file);
        IEnumerable<IFileCoverage> GetAllFileCoverage();
        bool IsFileCovered(string fileName);
        bool IsLineCovered(string fileName, int lineNo);
        void Clear();

        event EventHandler CoverageChanged;
    }
}
