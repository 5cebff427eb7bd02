/*
 * A COM-visible data breakpoint record: its settings live in Config, and the proxy fills in State,
 * Message, Address and the hit count as the breakpoint is added, enabled or removed. Each
 * constructor draws a fresh generated Id and starts in the New state. Equality and hashing rest on
 * the Id alone.
 */
using System;
using System.Runtime.InteropServices;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    [ComVisible( true )]
    public class DataBreakpointInfo : IDataBreakpoint
    {
        public DataBreakpointInfo(string location, uint byteCount,
            DataBreakpointAccessMode accessMode, bool enable)
        {
            Id = DataBreakpointIdGenerator.GenerateId();
            State = DataBreakpointState.New;
            // ConfigType starts as Generic; the prebind check later compares it with the target's
            // type and rejects the breakpoint if they differ.
            Config = new DataBreakpointConfig
                {
                    Enable = enable,
                    ConfigType = DataBreakpointConfigType.Generic, //Device/Tool is not known at this point. Set it to Generic to be on safe side.
                    Location = location ,
                    ByteCount = byteCount,
                    AccessMode = accessMode
                };

        }

        public DataBreakpointInfo(DataBreakpointConfig  config)
        {
            if (null == config)
            {
                throw new ArgumentNullException( "config" );
            }
            Id = DataBreakpointIdGenerator.GenerateId();
            State = DataBreakpointState.New;
            Config = config ;
        }

        public string Id { get; private set; }
        /// <summary>
        /// Internal setters mean only this assembly moves the breakpoint between New, Bound,
        /// BoundWithMessage and Error.
        /// </summary>
        public DataBreakpointState State { get; internal set; }
        public string Message { get; internal set; }
        public string Address { get; internal set; }
        public UInt32 CurrentHitCount { get; internal set; }
        public DataBreakpointConfig Config { get; private set; }
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact-type check means an instance of a derived class never equals a
            // DataBreakpointInfo.
            if (obj.GetType() != typeof(DataBreakpointInfo))
            {
                return false;
            }
            return Equals((DataBreakpointInfo)obj);
        }

        public bool Equals(DataBreakpointInfo other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two breakpoints with identical configs still differ, because each constructor draws
            // its own Id.
            return Object.Equals(other.Id, Id);
        }

        public override int GetHashCode()
        {
            // Both constructors set Id, so the zero hash only covers a null Id.
            if (null == Id)
            {
                return 0;
            }

            return Id.GetHashCode();
        }

        public DataBreakpointInfo Clone()
        {
            // MemberwiseClone keeps the Id, so the clone equals the original; Config is then
            // replaced with the result of Config.Clone().
            var clonedSelf = (DataBreakpointInfo) MemberwiseClone();
            clonedSelf.Config = Config.Clone();
            return clonedSelf;
        }
    }
}
