/*
 * Presents several equally sized registers as one wider value, such as the AVR8 X, Y and Z
 * pointers built from register pairs. Update reads each component through the adapter and packs
 * it, with the lowest index in the lowest bits. SetValue splits a value back into slices and
 * writes each one, then calls Update so that Size, Value and IsReadOnly match what the target
 * accepted.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    public class CompositeRegisterListEntry : RegisterListEntry
    {
        private string[] m_registerKeys;

        public CompositeRegisterListEntry(string key, string name,string[] registerKeys, IProcessorAdapter adapter)
            : base(key,adapter)
        {
            Name = name;
            m_registerKeys = (string[])registerKeys.Clone();
        }

        override public void SetValue(ulong newValue)
        {
            // calculate a bit mask for extracting data for each register
            ulong mask;
            // Each register gets 8*Size/count bits. Size comes from the last Update. For R26/R27
            // of one byte each, Size is 2, which gives 8 bits and mask 0xFF, so 0x1234 writes 0x34
            // to R26 and 0x12 to R27.
            mask = (ulong)(Math.Pow(2, (8 * Size) / (uint)m_registerKeys.Length) - 1);

            for (int iregister = 0; iregister < m_registerKeys.Length; iregister++)
            {
                ulong shiftedData = (newValue >> (int)( (iregister * 8 * Size) / (uint)m_registerKeys.Length)) & mask;
                Adapter.SetRegisterValue(m_registerKeys[iregister], shiftedData);
            }
            // Refresh to get actual values
            Update();
         }

        override public void Update()
        {
            // Total size assumes every component is as wide as the first one.
            Size = Adapter.GetRegisterSize(m_registerKeys[0]) * (uint)m_registerKeys.Length;
            ulong data = 0;
            // Generate new size and data
            bool isReadOnly = false;
            for (int iregister = 0; iregister < m_registerKeys.Length; iregister++)
            {
                data |= (Adapter.GetRegisterValue(m_registerKeys[iregister]) << (int)((iregister * 8 * Size) / (uint)m_registerKeys.Length));
                // One non-writable component makes the whole entry read-only.
                isReadOnly |= !Adapter.IsWritable(m_registerKeys[iregister]);
            }
            IsReadOnly = isReadOnly;
            Value = data;
        }

    }
}
