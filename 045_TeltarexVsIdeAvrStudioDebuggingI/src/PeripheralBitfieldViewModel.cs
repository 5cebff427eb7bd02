/*
 * A tree node for a single bitfield of a register. It reads the owning register's value, extracts
 * the field's bits through a computed mask, and finds which enumerated value, if any, matches.
 * Every change on the register raises an empty-name notification, so Value, MaskedValue and
 * CurrentValueIndex are all recomputed when a view reads them again. The node has no children.
 */
using ObvaFen.Services.Device;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System;


namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    internal class PeripheralBitfieldViewModel : GenericPeripheralViewModel
    {
        private IBitfield m_bitfield;
        private RegisterInstance m_register;

        public PeripheralBitfieldViewModel(IBitfield bf, RegisterInstance reg)
        {
            this.m_bitfield = bf;
            this.m_register = reg;
            // The subscription ties this node's refresh to every change the register reports,
            // including "Updates".
            reg.PropertyChanged += RegisterChanged;

        }

        /// <summary>
        /// Refresh
        /// </summary>
        void RegisterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Force updating UI
            this.OnPropertyChanged(string.Empty);
        }

        public IBitfield Bitfield
        {
            get
            {
                return m_bitfield;
            }
        }
        public override string Header => $"{m_bitfield.Caption ?? m_bitfield.Name} ({Register.Shortname})";

        public override string ToolTip => m_bitfield.Caption;

        /// <summary>
        /// A bitfield based model does not have any children
        /// </summary>
        public override IEnumerable<GenericPeripheralViewModel> Items
        {
            get
            {
                return null;
            }

            protected set
            {
            }
        }

        public IEnumerable<IValue> ValueEnums
        {
            get
            {
                if (m_bitfield.Values == null)
                {
                    return null;
                }
                else
                {
                    return m_bitfield.Values.Value;
                }
            }
        }

        /// <summary>
        /// Get the current index related to the value altered by mask
        /// </summary>
        public int CurrentValueIndex
        {
            get
            {
                // A bitfield with no enumerated values gives an empty list, so the result is -1.
                // If several entries share the same content, the first one wins.
                var valueEnumList = ValueEnums?.ToList() ?? new List<IValue>();
                for (int i = 0; i < valueEnumList.Count; i++)
                {
                    if (valueEnumList[i].Content == MaskedValue)
                        return i;
                }
                return -1;
            }
        }

        public uint MaskedValue
        {
            get
            {
                return this.GetMaskedValue();
            }
        }

        public uint Mask
        {
            get
            {
                return this.GetMask();
            }
        }

        public RegisterInstance Register
        {
            get
            {
                return m_register;
            }
        }

        public override object Value => m_register.Value;

        /// <summary>
        /// Get the masked value based on the bitfield mask
        /// </summary>
        private uint GetMaskedValue()
        {
            // This finds the lowest set bit of Mask among Size*Bits bits and shifts the field down
            // by it. For example, mask 0x30 with value 0xB5 gives 0x30 & 0xB5 = 0x30, shifted
            // right by 4 = 3. If no bit is found, startBit stays 0.
            int startBit = 0;
            uint bitCount = m_register.Size * m_register.Bits;
            for (int i = 0; i < bitCount; i++)
            {
                if ((Mask & (1 << i)) > 0)
                {
                    startBit = i;
                    break;
                }
            }
            return ((uint)Value & this.Mask) >> startBit;
        }

        /// <summary>
        /// Get the mask value based on the bitfield values
        /// </summary>
        private uint GetMask()
        {
            if ((ValueEnums != null) && (ValueEnums.Count() > 0))
            {
                uint maskedValue = 0;
                // When enumerated values exist, the mask is built from the largest value, not from
                // the bitfield's own mask. The loop grows 2^n-1 until it reaches the largest
                // value. For example, a largest value of 3 passes through 0, 1, 3 and gives 3,
                // while a largest value of 4 gives 7. A largest value of 0 skips the loop and
                // gives 0.
                uint highestValue = (uint)ValueEnums.OrderByDescending(e => e.Content).First().Content;
                uint exponent = 0;

                while (maskedValue < highestValue)
                {
                    maskedValue = (uint)Math.Pow(2, exponent) - 1;
                    exponent++;
                }

                //offset mask value by bitfield position
                int offset = 0;
                // The offset is the lowest set bit of the bitfield's own mask. For example, field
                // mask 0x30 gives offset 4, so 3 << 4 = 0x30.
                while ((1 << offset & (int)m_bitfield.Mask) == 0)
                {
                    offset++;
                }
                return maskedValue << offset;
            }
            else
            {
                return m_bitfield.Mask;
            }
        }
    }
}
