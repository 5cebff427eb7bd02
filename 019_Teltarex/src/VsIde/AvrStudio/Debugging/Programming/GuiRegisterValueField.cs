/*
 * Describes one named bit field inside a register, located by RegisterName, Address, AddressSpace
 * and Mask. Setting RegisterValue triggers OnValueChanged, which sets RegisterState to Valid or
 * Modified from IsKnownValid and KnownValue. Static helpers handle the masks: they count the bits
 * set, shift a value into place, and count leading and trailing zeros.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    public class GuiRegisterValueField : DependencyObject
    {

        public string ValueName { get; set; }
        public string Description { get; set; }
        public string ToolTip { get; set; }
        public string ToolTip2 { get; set; }
        public uint Address { get; set; }
        public string AddressSpace { get; set; }

        public uint Mask { get; set; }
        public string RegisterName { get; set; }
        public string ScopedName
        {
            // E.g. register "LOCKBIT" and value "LB" give "LOCKBIT.LB"; a null part becomes empty.
            get { return RegisterName + "." + ValueName; }
        }

        public static DependencyProperty IsKnownValidProperty = DependencyProperty.Register("IsKnownValid", typeof(bool), typeof(GuiRegisterValueField), null);
        public bool IsKnownValid
        {
            get { return (bool)GetValue(IsKnownValidProperty); }
            set { SetValue(IsKnownValidProperty, value); }
        }

        public static DependencyProperty KnownValueProperty = DependencyProperty.Register("KnownValue", typeof(uint), typeof(GuiRegisterValueField), null);
        public uint KnownValue
        {
            get { return (uint)GetValue(KnownValueProperty); }
            set { SetValue(KnownValueProperty, value); }
        }

        public static DependencyProperty RegisterValueProperty = DependencyProperty.Register
            (
                "RegisterValue",
                typeof(uint),
                typeof(GuiRegisterValueField),
                new PropertyMetadata(0x0u, new PropertyChangedCallback(OnValueChanged))
            );

        public uint RegisterValue
        {
            get { return (uint)GetValue(RegisterValueProperty); }
            set { SetValue(RegisterValueProperty, value); }
        }

        /// <summary>
        /// The callback runs only when RegisterValue changes. Changing IsKnownValid or KnownValue
        /// alone leaves RegisterState as it was, so set them before RegisterValue.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GuiRegisterValueField field = d as GuiRegisterValueField;
            uint newValue = (uint)e.NewValue;
            if (field != null)
            {
                if (field.IsKnownValid)
                {
                    if (newValue == field.KnownValue)
                    {
                        field.RegisterState = RegisterStates.Valid;
                    }
                    else
                    {
                        field.RegisterState = RegisterStates.Modified;
                    }
                }
                else
                {
                    field.RegisterState = RegisterStates.Modified;
                }

            }

        }

        /// <summary>
        /// Registered under the name "RegisterState" and read and written through the RegisterState
        /// property.
        /// </summary>
        public static readonly DependencyProperty FuseStateProperty = DependencyProperty.Register("RegisterState", typeof(RegisterStates), typeof(GuiRegisterValueField));
        public RegisterStates RegisterState
        {
            get { return (RegisterStates)GetValue(FuseStateProperty); }
            set { SetValue(FuseStateProperty, value); }
        }

        public static DependencyProperty ReadWriteProperty = DependencyProperty.Register("ReadWrite", typeof(global::ObvaFen.Services.Device.EnumReadWrite), typeof(GuiRegisterValueField), null);
        public global::ObvaFen.Services.Device.EnumReadWrite ReadWrite
        {
            get { return (global::ObvaFen.Services.Device.EnumReadWrite)GetValue(ReadWriteProperty); }
            set { SetValue(ReadWriteProperty, value); }
        }

        public static bool IsBinaryRegister(uint mask)
        {
            // A uint is never negative, so this only catches a zero mask.
            if (mask <= 0)
                return false;
            // mask & (mask - 1) clears the lowest set bit, so the result is true only when two or
            // more bits are set: 0x08 gives false, 0x0C gives true.
            return (mask & (mask - 1)) != 0;
        }

        public static uint AlignValueToMask(uint value, uint mask)
        {
            // Without this check, a zero mask would never reach a set bit and the loop would not
            // end.
            if (mask == 0)
                return 0;
            // Shifts value left by the mask's trailing zero count; value 3 with mask 0x0C returns
            // 0x0C. Bits pushed past bit 31 are lost.
            while ((mask & 1) == 0)
            {
                mask >>= 1;
                value <<= 1;
            }
            return value;
        }

        public static int TrailingZeros(uint value)
        {
            int count = 0;
            // Zero has no set bit to stop the loop, so all 32 bits count; 0x08 returns 3.
            if (value == 0)
                return 32;
            while ((value & 1) == 0)
            {
                value >>= 1;
                count++;
            }
            return count;
        }

        public static int LeadingZeros(uint value)
        {
            int count = 0;
            // Zero returns 32; 0x00FF0000 shifts left 8 times before bit 31 is set, so it returns
            // 8.
            if (value == 0)
                return 32;
            while ((value & 0x80000000) == 0)
            {
                value <<= 1;
                count++;
            }
            return count;
        }


    }
}
