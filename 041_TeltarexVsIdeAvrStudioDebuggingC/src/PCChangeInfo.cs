/*
 * Holds one program-counter trace record, a jump from SourceAddress to DestinationAddress, which
 * CoverageTracker turns into covered source lines; a record with both addresses zero marks a
 * missed packet and breaks the chain of consecutive records.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage
{
    /// <summary>
    /// Used to hold trace information
    /// </summary>
    public class PCChangeInfo
    {
        public ulong SourceAddress;
        public ulong DestinationAddress;
        public bool IsException;
        /// <summary>
        /// When above 1, AddCoveredCode credits the range from DestinationAddress to SourceAddress
        /// RepeatCount minus 1 extra times.
        /// </summary>
        public uint RepeatCount;
        /// <summary>
        /// Initialize PC change info
        /// </summary>
        public PCChangeInfo(ulong source, ulong dest, bool isException = false, ulong exceptionReturn = 0)
        {
            SourceAddress = source;
            DestinationAddress = dest;
            IsException = isException;
            RepeatCount = 1;
        }

        public override bool Equals(object obj)
        {
            if (obj is PCChangeInfo)
            {
                PCChangeInfo nObj = (PCChangeInfo)obj;
                return ((nObj.DestinationAddress == DestinationAddress) && (nObj.SourceAddress == SourceAddress) && (nObj.IsException == IsException) && (nObj.RepeatCount == RepeatCount));
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Summing the hashes of the same four fields that Equals compares keeps equal records
            // on equal hash codes.
            return DestinationAddress.GetHashCode() + SourceAddress.GetHashCode() + IsException.GetHashCode() + RepeatCount.GetHashCode();
        }
    }
}
