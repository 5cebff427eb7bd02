/*
 * Builds breakpoint ids from one static counter shared by all callers in the process.
 */
namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    static class DataBreakpointIdGenerator
    {
        private static string _idPrefix = "_data_bp_";
        private static uint _breakpointSeqNumber = 0;

        public static string GenerateId()
        {
            // A counter of 26 gives _data_bp_0000001a, and the counter then becomes 27.
            return _idPrefix + string.Format( "{0:x8}" , _breakpointSeqNumber++ );
        }
    }
}
