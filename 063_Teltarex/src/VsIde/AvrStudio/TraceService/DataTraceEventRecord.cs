using ObvaFen.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.TraceService
{
    /// <summary>
    /// Class to represent Data event record.
    /// </summary>
    public class DataTraceEventRecord : EventRecordBase, IDataTraceEventRecord
    {
        /// <summary>
        /// Constructor for DataTraceEventRecord
        /// </summary>
        /// <param name="number"></param>
        /// <param name="cycle"></param>
        /// <param name="pc"></param>
        /// <param name="timeOffset"></param>
        /// <param name="type"></param>
        public DataTraceEventRecord(uint number, ulong cycle, ulong pc, ulong timeOffset, EventRecordType type)
            : base(number, cycle, pc, timeOffset, type)
        {

        }

        /// <summary>
        /// Property to get address
        /// </summary>
        public ulong Address { get; internal set; }

        /// <summary>
        /// Property to get data value
        /// </summary>
        public ICollection<byte> DataValue { get; internal set; }

        /// <summary>
        /// Property to get Id
        /// </summary>
        public string Id { get; internal set; }

        /// <summary>
        /// Property to get size
        /// </summary>
        public ulong Size { get; internal set; }

        /// <summary>
        /// Returns the string representation of DataTraceEventRecord
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // DataValue must be set before this is called, because ToArray throws on null. The
            // bytes 0x12 and 0xAB print as "12-AB", so the suffix reads " [id:12-AB]".
            return base.ToString() + " [" + Id + ":" + BitConverter.ToString(DataValue.ToArray()) + "]";
        }
    }
}
