/*
 * Presents one bitfield of a register as a child row. It reads the live value, previous value and
 * address from the shared register instance, and extracts only the field's bits by masking them
 * and shifting them down to bit zero. Whenever a "Value" change notification fires on this object,
 * it also announces MaskedValueAsString, so the displayed field value follows the register.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

using ObvaFen.Services.Device;

using TOwner = Teltarex.VsIde.AvrStudio.Debugging.IoView.IoViewModel;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    class RegisterBitfieldViewModel : GenericRegisterViewModel
    {
        private IBitfield m_bitfield;

        public RegisterBitfieldViewModel(IoViewModel parentModel, RegisterInstance rg, IBitfield bf)
            : base(parentModel, rg)
        {
            m_bitfield = bf;
            this.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    OnPropertyChanged("MaskedValueAsString");
                }
            };
        }

        public IBitfield Bitfield
        {
            get { return m_bitfield; }
        }

        public string F1HelpString { get { return string.Format("{0};bitfield:{1}", Register.F1HelpString, Bitfield.Name); } }

        public override string Header
        {
            get { return m_bitfield.Name; }
        }

        public override string ToolTip
        {
            get { return Description; }
        }

        public override uint Value
        {
            get { return Register.Value; }
        }
     
        public override uint Address
        {
            get { return Register.Address; }
        }

        public string Description
        {
            get { return m_bitfield.Caption; }
        }

        public uint Bits
        {
            get { return Register.Bits * Register.Size; }
        }

        public uint Mask
        {
            get { return m_bitfield.Mask; }
        }

        public uint MaskedValue
        {
            get { return GetMaskedValue(); }
        }

        public string MaskedValueAsString
        {
            get {
                if (DisplayAsHex)
                {
                    // Two hex digits are used per unit of Size: a Size of 1 gives format X2, so a
                    // field value of 1 shows as 0x01.
                    var width = Register.Size * 2;
                    return "0x" + MaskedValue.ToString("X" + width.ToString());
                }
                return MaskedValue.ToString();
            }
        }

        public uint PreviousValue
        {
            get { return Register.PreviousValue; }
        }

        public uint ChangedBits
        {
            get { return PreviousValue ^ Value; }
        }

        /// <summary>
        /// Finds the lowest set bit of Mask and shifts the masked value down by that many places.
        /// For Mask 0x0C and Value 0xB6, 0xB6 &amp; 0x0C is 0x04 and the lowest mask bit is 2,
        /// giving 1. A zero mask leaves the shift at 0.
        /// </summary>
        private uint GetMaskedValue()
        {
            int index = 0;
            for (int i = 0; i < Register.Size * Register.Bits; ++i)
            {
                if ((Mask & (1 << i)) > 0)
                {
                    index = i;
                    break;
                }
            }

            return (Value & Mask) >> index;
        }
    }
}
