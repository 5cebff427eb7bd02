/*
 * Reads and writes target memory for the debugger's memory views, using the address, region bounds
 * and memory type carried by a DebugMemoryContext. ReadAt copies bytes chunk by chunk into the
 * caller's buffer. It cuts each request at the region end, continues from the region start, and
 * stops at the first error the target reports. WriteAt sends the whole buffer in one SetMemory
 * call and posts a status bar message when the target reports failure. Both go through the
 * DebugTarget given to the constructor.
 */
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Microsoft.VisualStudio.Debugger.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Diagnostics;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    class DebugMemoryBytes : IDebugMemoryBytes2
    {
        private const int S_OK = 0;
        private const int S_FALSE = 1;

        /// <summary>
        /// Target whose Memory service and memory type lookup serve every read and write.
        /// </summary>
        readonly DebugTarget m_target;

        /// <summary>
        /// Constructor
        /// </summary>
        public DebugMemoryBytes(DebugTarget target, DebugMemoryContext start)
        {
            this.m_target = target;
            Trace.WriteLine("**DebugMemoryBytes.DebugMemoryBytes()");
        }


        #region Inherited Interface Implementation

        public int ReadAt(
            IDebugMemoryContext2 pStartContext,
            uint dwCount,
            byte[] rgbMemory,
            out uint pdwRead,
            ref uint pdwUnreadable)
        {
            // Starts at 0 so every early return reports no bytes read.
            pdwRead = 0;
            // Records whether writing pdwUnreadable succeeded; when it did not, every later update
            // to that count is skipped.
            bool unreadable_valid = true;
            try
            {
                pdwUnreadable = 0;
            }
            catch (Exception)
            {
                unreadable_valid = false;
            }
            if (unreadable_valid)
            {
                // All requested bytes count as unreadable until chunks are actually read.
                pdwUnreadable = dwCount;
            }

            // The context must be a DebugMemoryContext; the cast throws for any other
            // implementation.
            DebugMemoryContext C = (DebugMemoryContext)pStartContext;
            string memType = C.getMemType();

            //Global Start and end masks set in DebugMemoryContext as 64k 16million etc
            UInt64 addr = C.m_address;
            UInt64 start = C.m_start;
            UInt64 end = C.m_end;

            Trace.WriteLine("**DebugMemoryBytes.ReadAt() " + addr.ToString("X") + " " + start.ToString("X") + " " + end.ToString("X") + " " + dwCount.ToString("X"));

            // An address below the region start reads nothing and reports the gap up to the start
            // as unreadable, still returning S_OK.
            if (addr < start)
            {
                if (unreadable_valid)
                {
                    pdwUnreadable = (uint)(start - addr);
                }
                pdwRead = 0;
                return S_OK; // return S_OK since this really only
                             //enable us to have an accurate count of why
                             //it fail to read enought memory...
            }

            pdwRead = 0;
            int rgbMemoryStart = 0;

            while (dwCount > 0)
            {
                // Each pass stops at the region end. With start 0, end 0x10000, addr 0xFFF0 and
                // 0x20 bytes, p1 is 0x10010, so d is cut to 0x10.
                ulong p1 = addr + dwCount;
                ulong count;
                ulong d = dwCount;

                if (p1 > end)
                {
                    d = end - addr;
                }

                Trace.WriteLine(rgbMemoryStart.ToString("X") + "MemoryProxy.GetMemory(" + memType + ", adr=" + addr.ToString("X") + ", n=" + d.ToString() + " bytes)");

                MemoryError[] errors;
                // Asks the target for d bytes of the context's memory type; errors lists the
                // ranges that failed.
                byte[] aMem = m_target.Memory.GetMemory(m_target.GetMemType(memType), addr, 1, (int)d, 1, out errors);

                //Return S_OK only on success
                if (aMem == null)
                {
                    // A null result marks all remaining bytes unreadable, while bytes copied by
                    // earlier passes stay counted in pdwRead.
                    if (unreadable_valid) { pdwUnreadable = dwCount; }
                    return S_OK;
                }

                if (errors != null && errors.GetLength(0) > 0)
                {
                    // With errors, only the bytes before the first failing address count: an error
                    // at addr + 6 gives count 6.
                    count = errors[0].addr - addr;
                }
                else
                {
                    count = d;
                }

                dwCount -= (uint)count;
                pdwRead += (uint)count;

                Array.Copy(aMem, 0, rgbMemory, rgbMemoryStart, (int)count);

                if (unreadable_valid)
                {
                    if (errors != null && errors.GetLength(0) > 0)
                    {
                        // After a partial read the unreadable count is the error's size, capped at
                        // what remains of this chunk.
                        pdwUnreadable = (uint)Math.Min(errors[0].size, d - count);
                    }
                    else
                    {
                        pdwUnreadable = dwCount;
                    }
                }

                if (errors != null && errors.GetLength(0) > 0)
                {
                    // Stops at the first reported error, returning the bytes read so far.
                    return S_OK;
                }

                rgbMemoryStart += (int)count;
                addr += count;

                // Reaching the region end after a full chunk wraps to the start. In the example
                // above the second pass reads 0x10 bytes from 0, ending with pdwRead 0x20 and
                // pdwUnreadable 0.
                if (addr == end)
                {
                    if (count == d)
                    {
                        addr = start;
                    }
                    else if (!unreadable_valid)
                    {
                        break; // memory read, but possible that hardware is bad...
                               //also break in the case above that will return
                               //sucessfull read and be highly suspicious that someting is wrong
                    }
                    else // finish up after wrapping around  (max one 32-bit address space)
                    {
                        pdwUnreadable = 0;
                        break;
                    }
                }
            }
            return S_OK; // return success in reading whats there
        }

        public int WriteAt(IDebugMemoryContext2 pStartContext, uint dwCount, byte[] rgbMemory)
        {
            // This function does not use the region info except for the start
            try
            {
                // Only the start address and memory type come from the context; all dwCount bytes
                // of rgbMemory go out in one call.
                ulong addr = ((DebugMemoryContext)pStartContext).GetAddress();
                Trace.WriteLine("**DebugMemoryBytes.WriteAt() start : " + string.Format("{0:x}", addr));

                string memType = ((DebugMemoryContext)pStartContext).getMemType();

                IStatus status;
                // A non-empty result list from SetMemory counts as a failed write.
                if (m_target.Memory.SetMemory(
                    m_target.GetMemType(memType),
                    addr,
                    1,
                    (int)dwCount,
                    0,
                    rgbMemory,
                    out status).Count != 0)
                {
                    Trace.WriteLine("**DebugMemoryBytes.WriteAt() failed to write at " + string.Format("{0:x}", addr));

                    //Adding Area for Error Message for the debugger memory write failure
                    IVsStatusbar statusBar = ATServiceProvider.GetService<SVsStatusbar, IVsStatusbar>();
                    if (statusBar != null)
                    {
                        // X2 pads to at least two hex digits, so address 0x5 shows as 0x05 and
                        // 0x1234 as 0x1234.
                        statusBar.SetText(string.Format(
                            "Failed to write memory at address 0x{0:X2}. The address might be invalid, or the memory at this location is read-only.", addr));
                    }
                    return S_FALSE;
                }
                else
                {
                    return S_OK;
                }
            }
            catch (Exception e)
            {
                // Exceptions are only traced, and the method falls through to S_FALSE.
                Trace.WriteLine("Exception in WriteAt " + e.Message);
            }

            return S_FALSE;
        }

        public int GetSize(out UInt64 pqwSize)
        {
            Trace.WriteLine("**DebugMemoryBytes.GetSize() - returning " + 100 + " bytes");
            // Reports a fixed size of 100 bytes for every context.
            pqwSize = 100;
            return S_OK;
        }

        #endregion
    }
}
