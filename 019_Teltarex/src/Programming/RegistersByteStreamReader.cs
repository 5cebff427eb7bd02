/*
 * Turns a read of one named register group into a byte array indexed by register address. Read
 * starts the read, directly or through the dispatcher, and pumps window messages until the
 * ReadDone callback clears _isReading, then returns DataBuffer. On AVR8X devices, addresses are
 * rebased to the start of the data-space segment named like the group.
 */
using TargetCommands = Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.Programming
{
    /// <summary>
    /// Reads a register group of the target into a byte buffer.
    /// </summary>
    internal class RegistersByteStreamReader
    {
        private readonly IProgrammingLogic _programmingLogic;
        private readonly string _registerName;
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Cleared only in ReadDone's finally block, so Read waits until the callback has run.
        /// </summary>
        private bool _isReading;

        internal byte[] DataBuffer;

        internal RegistersByteStreamReader(IProgrammingLogic programmingLogic, string registerName, Dispatcher dispatcher)
        {
            _programmingLogic = programmingLogic;
            _registerName = registerName;
            _dispatcher = dispatcher;
        }

        private IEnumerable<TargetRegister> TargetRegisters
        {
            get { return _programmingLogic.GetTargetRegisters(_registerName); }
        }

        internal byte[] Read()
        {
            _isReading = true;
            if (_dispatcher != null)
            {
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    _programmingLogic.ReadRegisterNoAsync(_registerName, new TargetCommands.DoneMethod(ReadDone));
                }));
            }
            else
            {
                _programmingLogic.ReadRegisterNoAsync(_registerName, new TargetCommands.DoneMethod(ReadDone));
            }

            while (_isReading)
            {
                // Window messages keep being processed while waiting, so a read posted to this
                // thread's dispatcher can still run and call back.
                System.Windows.Forms.Application.DoEvents();
            }

            // Stays null on a new reader when ReadDone built no buffer.
            return DataBuffer;
        }

        private void ReadDone(IStatus status, object o)
        {
            try
            {
                if (TargetRegisters.LastOrDefault() != null)
                {
                    ulong offset = 0;
                    if (_programmingLogic.Device.Architecture == "AVR8X")
                    {
                        offset = GetSegmentOffsetInDataSpace(_registerName);
                    }

                    // With a segment start of 0x1280 and a highest address of 0x128A, the buffer
                    // holds 11 bytes and a register at 0x1282 lands at index 2. With no offset,
                    // the buffer spans from address 0.
                    ulong size = HighestRegisterAddress(TargetRegisters) - offset + 1;
                    // Positions that no register fills stay 0xFF.
                    byte[] buffer = Enumerable.Repeat((byte)0xFF, (int)size).ToArray();
                    List<TargetRegister> registers = o as List<TargetRegister>;
                    if (status.IsOk() && registers != null)
                    {
                        foreach (TargetRegister register in registers)
                        {
                            if (register != null && register.HasValue)
                            {
                                // The cast keeps only the low 8 bits of the value.
                                buffer[register.Address - offset] = (byte)register.Value;
                            }
                        }
                    }
                    else
                    {
                        // A failed status or a payload that is not a register list yields an
                        // all-zero buffer of the same size.
                        for (int i = 0; i < buffer.Count(); i++)
                        {
                            buffer[i] = 0;
                        }
                    }

                    DataBuffer = buffer;
                }
            }
            catch (Exception)
            {
                // Any exception leaves DataBuffer unchanged, and the finally block still clears
                // _isReading so Read returns.
                return;
            }
            finally
            {
                _isReading = false;
            }
        }

        private ulong GetSegmentOffsetInDataSpace(string segmentName)
        {
            // Matches the segment name ignoring case and returns its start, or 0 when no
            // data-space segment matches.
            foreach (IMemorySegment segment in _programmingLogic.Device.GetAddressSpace("data").MemorySegments)
            {
                if (string.Equals(segment.Name, segmentName, StringComparison.OrdinalIgnoreCase))
                {
                    return segment.Start;
                }
            }

            return 0;
        }

        private static uint HighestRegisterAddress(IEnumerable<TargetRegister> targetRegisters)
        {
            // Seeds with the last register's address and keeps the maximum; an empty sequence
            // gives 0.
            uint highest = 0;
            TargetRegister last = targetRegisters.LastOrDefault();
            if (last != null)
            {
                highest = last.Address;
                foreach (TargetRegister register in targetRegisters)
                {
                    if (register.Address > highest)
                    {
                        highest = register.Address;
                    }
                }
            }

            return highest;
        }
    }
}
