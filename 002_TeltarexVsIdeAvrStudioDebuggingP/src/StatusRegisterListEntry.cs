/*
 * A status-register row that, besides its own value, adds one child entry for each bit name the
 * device proxy lists for the register. Each child takes its mask from the device description and
 * shows the masked bits. A child writes by setting or clearing those bits in the whole register
 * through the adapter.
 */
using System;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    public class StatusRegisterListEntry : RegisterListEntry
    {
        public StatusRegisterListEntry(string key, string name, IDevice device, IProcessorAdapter adapter) 
            : base(key, name, adapter)
        {
            AvrStoredRegister reg = AvrDeviceProxy.GetStoredRegister(device, key);

            foreach (string bit in reg.StoredRegBitfield)
            {
                AddSubEntry(new StatusSubRegisterListEntry(bit, bit, this, device, adapter));  // i.e. I, T, Z, V, N, S, H, C
            }
        }

        private class StatusSubRegisterListEntry : ProcessorListEntry
        {
            public StatusSubRegisterListEntry(string name, string value, StatusRegisterListEntry parent, IDevice device, IProcessorAdapter adapter) : base(name, adapter)
            {
                // Group, copied from the parent's Name, is also the register name passed to the
                // device proxy and the adapter.
                Group = parent.Name;
                Name = name;

                _mask = (ulong)AvrDeviceProxy.GetStoredRegisterBitMask(device, Group, Name);
                // Value keeps the masked bits unshifted, so with mask 0x02 it reads 0 or 2, not 0
                // or 1.
                Value = (ulong)(Adapter.GetRegisterValue(Group) & AvrDeviceProxy.GetStoredRegisterBitMask(device,Group, Name));
                Content = Name;
            }

            private readonly ulong _mask;

            /// <summary>
            /// Any nonzero input sets the bits and zero clears them: old 0x80 with mask 0x02
            /// becomes 0x82, and writing zero turns 0x82 back into 0x80.
            /// </summary>
            override public void SetValue(ulong newValue)
            {
                // Set the value into *my* register using bitmask
                ulong oldSregValue = Adapter.GetRegisterValue(Group);
                // Calculate value of SREG
                ulong newSregValue = (newValue != 0) ? (oldSregValue | _mask) : (oldSregValue & ~_mask);

                // Write value into SREG
                Adapter.SetRegisterValue(Group, newSregValue);

                // Refresh
                Update();
            }

            public override void SetValue(string stringValue)
            {
                if (!string.IsNullOrEmpty(stringValue))
                {
                    // Convert to int first.
                    try
                    {
                        // Parsed as decimal, so "1" sets the bits and "0" clears them. Empty or
                        // non-numeric text leaves the register as it is.
                        SetValue(Convert.ToUInt64(stringValue));
                    }
                    catch (FormatException)
                    {
                    }

                }
            }

            /// <summary>
            /// Leaves the entry untouched; its Value stays the masked reading taken in the
            /// constructor.
            /// </summary>
            override public void Update()
            {
            }
        }
    }
}
