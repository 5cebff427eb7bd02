using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.TraceService
{
    /// <summary>
    /// Class to represent Nonseq PC change event record.
    /// </summary>
    public class NonSeqPCChangeEventRecord : EventRecordBase, INonSeqPCChangeEventRecord
    {
        /// <summary>
        /// Constructor for NonSeqPCChangeEventRecord
        /// </summary>
        /// <param name="number"></param>
        /// <param name="cycle"></param>
        /// <param name="pc"></param>
        /// <param name="timeOffset"></param>
        /// <param name="type"></param>
        public NonSeqPCChangeEventRecord(uint number, ulong cycle, ulong pc, ulong timeOffset, EventRecordType type)
            : base(number, cycle, pc, timeOffset, type)
        {
            // These defaults make a record built without branch data read as a non-exception
            // record with zero addresses.
            this.BranchToAddress = 0;
            this.IsExceptionRecord = false;
            this.ExceptionReturn = 0;
        }

        /// <summary>
        /// Property to get branch to address
        /// </summary>
        public ulong BranchToAddress { get; internal set; }

        /// <summary>
        /// Property to get exception record
        /// </summary>
        public bool IsExceptionRecord { get; internal set; }

        /// <summary>
        /// Property to get exception return
        /// </summary>
        public ulong ExceptionReturn { get; internal set; }

        /// <summary>
        /// Returns a stirng representation of NonSeqPCChangeEventRecord
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // PadLeft only sets a two-digit minimum, so 0x7 prints as "0x07" and 0x8000 prints in
            // full as "0x8000".
            return base.ToString() + " 0x" + this.BranchToAddress.ToString("X").PadLeft(2, '0');
        }
    }
}
