/*
 * Checks a found start address and trace size against the device's RAM window. The RAM window is
 * read through the device property reader each time a check runs. Validate combines the
 * start-address and size checks into one flagged status. Subclasses can add rules through the two
 * virtual hooks, which pass by default.
 */
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceSetting
{
    internal abstract class TraceSettingsValidator : ITraceSettingsValidator
    {
        private readonly Func<ulong> _ramStartAddress;
        private readonly Func<ulong> _ramSize;

        protected TraceSettingsValidator(IDevicePropertyReader devicePropertyReader)
        {
            if(devicePropertyReader == null)
            {
                throw new ArgumentNullException("devicePropertyReader");
            }

            // Stores method delegates rather than values, so the RAM start and size are re-read on
            // every check instead of being fixed at construction.
            _ramStartAddress = devicePropertyReader.GetRAMStartAddress;
            _ramSize = devicePropertyReader.GetRAMSize;
        }

        public TraceSettingsStatus Validate(Dictionary<TraceSettings, ulong> dictionary)
        {
            var status = TraceSettingsStatus.Ok;

            // A null or empty dictionary means no symbols were found. A non-empty one must hold
            // both keys, because the dictionary indexer throws for a missing key.
            if (dictionary == null || dictionary?.Any() == false)
            {
                return TraceSettingsStatus.SymbolsNotDefined;
            }

            var startAddress = dictionary[TraceSettings.StartAddress];
            var traceSize = dictionary[TraceSettings.TraceSize];

            if ( IsStartAddressValid(startAddress, traceSize) == false )
            {
                status |= TraceSettingsStatus.StartAddressNotValid;
            }

            if ( IsTraceSizeValid(startAddress, traceSize) == false )
            {
                status |= TraceSettingsStatus.TraceSizeNotValid;
            }

            return status;
        }

        private bool IsStartAddressValid(ulong startAddress, ulong traceSize)
        {
            // Both ends of the buffer must lie in RAM. With RAM at 0x2000 of size 0x1000, start
            // 0x2F00 with size 0x200 ends at 0x30FF and fails here, while the size check alone
            // still passes.
            return    IsAddressInsideInRam(startAddress)
                   && IsAddressInsideInRam(startAddress + traceSize - 1)
                   && DoAdditionalStartAddressValidation(startAddress, traceSize);
        }

        private bool IsTraceSizeValid(ulong startAddress, ulong traceSize)
        {
            return traceSize <= _ramSize()
                && DoAdditionalTraceSizeValidation(startAddress, traceSize);
        }

        private bool IsAddressInsideInRam(ulong address)
        {
            return address >= _ramStartAddress()
                && address < (_ramStartAddress() + _ramSize());
        }

        protected virtual bool DoAdditionalStartAddressValidation(ulong startAddress, ulong traceSize)
        {
            return true;
        }

        protected virtual bool DoAdditionalTraceSizeValidation(ulong startAddress, ulong traceSize)
        {
            return true;
        }
    }
}
