using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.TraceService
{
    /// <summary>
    /// Class to represent IDR event record.
    /// </summary>
    public class IDREventRecord : EventRecordBase, IIDREventRecord
    {
        /// <summary>
        /// Constructor for IDREventRecord
        /// </summary>
        /// <param name="number"></param>
        /// <param name="cycle"></param>
        /// <param name="pc"></param>
        /// <param name="timeOffset"></param>
        /// <param name="type"></param>
        public IDREventRecord(uint number, ulong cycle, ulong pc, ulong timeOffset, EventRecordType type)
            : base(number, cycle, pc, timeOffset, type)
        {
            this.Message = 0;
        }

        /// <summary>
        /// Property to get message
        /// </summary>
        public byte Message { get; internal set; }

        /// <summary>
        /// Returns a string representation of IDREventRecord
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // PadLeft ensures two hex digits, so 0x5 prints as " 0x05". Message is a byte, so it
            // never needs more than two.
            return base.ToString() + " 0x" + Message.ToString("X").PadLeft(2, '0');
        }
    }
}
