using ObvaFen.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.TraceService
{
    /// <summary>
    /// Class to represent ITM event record.
    /// </summary>
    public class ITMEventRecord : EventRecordBase, IITMEventRecord
    {
        /// <summary>
        /// Constructor for ITMEventRecord
        /// </summary>
        /// <param name="number"></param>
        /// <param name="cycle"></param>
        /// <param name="pc"></param>
        /// <param name="timeOffset"></param>
        /// <param name="type"></param>
        public ITMEventRecord(uint number, ulong cycle, ulong pc, ulong timeOffset, EventRecordType type)
            : base(number, cycle, pc, timeOffset, type)
        {
            // Packet starts as an empty list and Category starts as Unknown. This keeps ToString
            // working when the factory assigns nothing.
            this.Packet = new List<byte>();
            this.Category = ITMEventRecordCategory.Unknown;
        }

        /// <summary>
        /// Property to get the category
        /// </summary>
        public ITMEventRecordCategory Category { get; internal set; }

        /// <summary>
        /// Property to get packet
        /// </summary>
        public ICollection<byte> Packet { get; internal set; }

        /// <summary>
        /// Returns the string representation of ITMEventRecord
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The bytes 0x01 and 0x02 print as " [01-02]". An empty packet prints " []".
            return base.ToString() + " [" + BitConverter.ToString(Packet.ToArray()) + "]";
        }
    }
}
