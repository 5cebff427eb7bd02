using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage
{
    /// <summary>
    /// Each property builds a new comparer instance on every access, so callers holding one should
    /// reuse it rather than re-reading the property in a loop.
    /// </summary>
    public static class CodeLocationComparer
    {
        /// <summary>
        /// Returns CodeLocationEqualityComparerForLineNo
        /// </summary>
        public static IEqualityComparer<CodeLocation> LineNumber
        {
            get { return new CodeLocationEqualityComparerForLineNo(); }
        }
        /// <summary>
        /// Returns CodeLocationEqualityComparerForFileName
        /// </summary>
        public static IEqualityComparer<CodeLocation> FileName
        {
            get { return new CodeLocationEqualityComparerForFileName(); }
        }
        /// <summary>
        /// Returns CodeLocationEqualityComparerForFunctionName
        /// </summary>
        public static IEqualityComparer<CodeLocation> FunctionName
        {
            get { return new CodeLocationEqualityComparerForFunctionName(); }
        }
    }
    /// <summary>
    /// Comparer class that is based on the line number and function name of source code
    /// </summary>
    public class CodeLocationEqualityComparerForLineNo : IEqualityComparer<CodeLocation>
    {
        /// <summary>
        /// Determines whether the specified object instances are equal by comparing its line numbers
        /// </summary>
        /// <param name="x">The first code location instance to be compared</param>
        /// <param name="y">The second code location instance to be compared</param>
        /// <returns>True if the line numbers are same, else returns false</returns>
        public bool Equals(CodeLocation x, CodeLocation y)
        {
            // A location whose Function is null never equals anything, itself included, so
            // Distinct keeps every such location as a separate entry.
            return x.Function != null && y.Function != null && (ReferenceEquals(x, y) || ((x.SLine == y.SLine) && (x.ELine == y.ELine)));
        }
        /// <summary>
        /// Implements function hash function for function name
        /// </summary>
        /// <param name="obj">CodeLocation instance</param>
        /// <returns>hash code of the function name</returns>
        public int GetHashCode(CodeLocation obj)
        {
            // The hash uses only the function while equality uses the line range, so locations of
            // one function share a hash bucket; two equal line ranges in different functions can
            // still collide.
            return obj.Function != null ? obj.Function.GetHashCode() : 0;
        }
    }
    /// <summary>
    /// Comparer class that is based on the function name
    /// </summary>
    public class CodeLocationEqualityComparerForFunctionName : IEqualityComparer<CodeLocation>
    {
        /// <summary>
        /// Returns true if the given code locations are equal
        /// </summary>
        /// <param name="x">The first code location instance to be compared</param>
        /// <param name="y">The second code location instance to be compared</param>
        /// <returns>True if the code locations are equal, else returns false</returns>
        public bool Equals(CodeLocation x, CodeLocation y)
        {
            // Locations with a null Function never compare equal, so each one survives Distinct on
            // its own and yields a null function name downstream.
            return x.Function != null && y.Function != null && (ReferenceEquals(x, y) || x.Function.Equals(y.Function));
        }
        /// <summary>
        /// Implements function hash function for function name
        /// </summary>
        /// <param name="obj">CodeLocation instance</param>
        /// <returns>hash code of the function name</returns>
        public int GetHashCode(CodeLocation obj)
        {
            return obj.Function != null ? obj.Function.GetHashCode() : 0;
        }
    }
    /// <summary>
    /// Comparer class that is based on the file name
    /// </summary>
    public class CodeLocationEqualityComparerForFileName : IEqualityComparer<CodeLocation>
    {
        /// <summary>
        /// Returns true if the given code locations are equal
        /// </summary>
        /// <param name="x">The first code location instance to be compared</param>
        /// <param name="y">The second code location instance to be compared</param>
        /// <returns>True if the code locations are equal, else returns false</returns>
        public bool Equals(CodeLocation x, CodeLocation y)
        {
            // A null File makes the location unequal even to itself; callers must filter null
            // files after Distinct, as BuildFileLevelStatisticsData does.
            return ( x.File != null && y.File != null ) && (ReferenceEquals(x, y) || x.File.Equals(y.File));
        }
        /// <summary>
        /// Implements function hash function for file name
        /// </summary>
        /// <param name="obj">CodeLocation instance</param>
        /// <returns>hash code of the file name</returns>
        public int GetHashCode(CodeLocation obj)
        {
            return obj.File != null ? obj.File.GetHashCode() : 0;
        }
    }
}
