/*
 * Device-specific rules for the trace buffer, overriding the additional start-address and size
 * checks of TraceSettingsValidator. MTB needs a power-of-two size with matching alignment, and
 * nano trace needs word alignment.
 */
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceSetting
{
    internal class MtbTraceSettingsValidator : TraceSettingsValidator
    {
        public MtbTraceSettingsValidator(IDevicePropertyReader devicePropertyReader)
                : base(devicePropertyReader)
        {
        }

        protected override bool DoAdditionalStartAddressValidation(ulong startAddress, ulong traceSize)
        {
            return StartAddressAlignedWithTraceSize(startAddress, traceSize);
        }

        protected override bool DoAdditionalTraceSizeValidation(ulong startAddress, ulong traceSize)
        {
            // For example, 1024 passes, 48 fails as not a power of two, and 8 fails as under 16.
            return traceSize >= 16 && IsPowerOf2(traceSize);
        }
        
        private bool StartAddressAlignedWithTraceSize(ulong startAddress, ulong traceSize)
        {
            // The zero guard avoids division by zero. For example, start 0x20000400 with size
            // 0x400 passes, while 0x20000200 fails.
            return traceSize != 0 && startAddress % traceSize == 0;
        }

        private bool IsPowerOf2(ulong number)
        {
            // A power of two has one bit set, so clearing its lowest set bit leaves zero.
            return (number & (number - 1)) == 0;
        }
    }

    internal class NanoTraceSettingsValidator : TraceSettingsValidator
    {
        public NanoTraceSettingsValidator(IDevicePropertyReader devicePropertyReader)
                : base(devicePropertyReader)
        {
        }

        protected override bool DoAdditionalStartAddressValidation(ulong startAddress, ulong traceSize)
        {
            return IsWordAligned(startAddress);
        }

        protected override bool DoAdditionalTraceSizeValidation(ulong startAddress, ulong traceSize)
        {
            return IsWordAligned(traceSize);
        }

        private bool IsWordAligned(ulong value)
        {
            return value % 4 == 0;
        }
    }
}
