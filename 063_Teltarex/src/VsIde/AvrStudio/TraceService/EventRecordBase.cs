using System;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.TraceService
{
    /// <summary>
    /// Base class for all event records.
    /// </summary>
    public class EventRecordBase : IEventRecord
    {
        /// <summary>
        /// These fields are readonly and set once in the constructor, so the common part of a
        /// record never changes. Subclasses add internal setters for their type-specific data.
        /// </summary>
        private readonly uint index;
        private readonly ulong cycle;
        private readonly ulong programCounter;
        private readonly ulong timeOffsetMilliseconds;
        private readonly EventRecordType type;

        /// <summary>
        /// Constructor for EventRecordBase
        /// </summary>
        /// <param name="number"></param>
        /// <param name="cycle"></param>
        /// <param name="pc"></param>
        /// <param name="timeOffset"></param>
        /// <param name="type"></param>
        public EventRecordBase(uint number, ulong cycle, ulong pc, ulong timeOffset, EventRecordType type)
        {
            this.index = number;
            this.cycle = cycle;
            this.programCounter = pc;
            // The value is stored as given. Nothing here converts it to milliseconds.
            this.timeOffsetMilliseconds = timeOffset;
            this.type = type;
        }

        /// <summary>
        /// Property to get index
        /// </summary>
        public uint Index
        {
            get
            {
                return this.index;
            }
        }

        /// <summary>
        /// Property to get cycle
        /// </summary>
        public ulong Cycle
        {
            get
            {
                return this.cycle;
            }
        }

        /// <summary>
        /// Property to get program counter
        /// </summary>
        public ulong ProgramCounter
        {
            get
            {
                return this.programCounter;
            }
        }

        /// <summary>
        /// Property to get time offset milliseconds
        /// </summary>
        public ulong TimeOffsetMilliseconds
        {
            get
            {
                return this.timeOffsetMilliseconds;
            }
        }

        /// <summary>
        /// Property to get type
        /// </summary>
        public EventRecordType Type
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// Returns a stirng representation of EventRecordBase
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The program counter is written in decimal with invariant culture, so the text does
            // not depend on locale. For example, a pc of 4096 gives "Data [Pc:4096]".
            return type + " [Pc:" + ProgramCounter.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
        }
    }
}
