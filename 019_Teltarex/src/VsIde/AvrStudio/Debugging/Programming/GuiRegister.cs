/*
 * Holds one register shown in the programming GUI as dependency properties. Value is the edited
 * value and KnownValue is the value to compare it against. The masks are bit sets: InUseMask holds
 * the bits that count, KnownValidMask the bits whose KnownValue is valid, and ModifiedMask the
 * bits that differ or cannot be compared. UpdateModifiedMask keeps ModifiedMask current after an
 * edit. The Is* queries read these masks, limited to the in-use bits and an optional bit mask,
 * which defaults to all 32 bits.
 */
using System.Windows;
using System.Windows.Controls;
using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
	public class GuiRegister : DependencyObject
	{


        public String Name { get; set; }
        public String Description { get; set; }
        public uint Address { get; set; }

        public String AddressSpace { get; set; }
        public uint Size { get; set; }

        public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(uint), typeof(GuiRegister), null);
        public uint Value
        {
            get { return (uint)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public static DependencyProperty KnownValueProperty = DependencyProperty.Register("KnownValue", typeof(uint), typeof(GuiRegister), null);
        public uint KnownValue
        {
            get { return (uint)GetValue(KnownValueProperty); }
            set { SetValue(KnownValueProperty, value); }
        }
        public static DependencyProperty KnownValidMaskProperty = DependencyProperty.Register("KnownValidMask", typeof(uint), typeof(GuiRegister), null);
        public uint KnownValidMask
        {
            get { return (uint)GetValue(KnownValidMaskProperty); }
            set { SetValue(KnownValidMaskProperty, value); }
        }
        public static DependencyProperty ModifiedMaskProperty = DependencyProperty.Register("ModifiedMask", typeof(uint), typeof(GuiRegister), null);
        public uint ModifiedMask
        {
            get { return (uint)GetValue(ModifiedMaskProperty); }
            set { SetValue(ModifiedMaskProperty, value); }
        }

        public static DependencyProperty InUseMaskProperty = DependencyProperty.Register("InUseMask", typeof(uint), typeof(GuiRegister), null);
        public uint InUseMask
        {
            get { return (uint)GetValue(InUseMaskProperty); }
            set { SetValue(InUseMaskProperty, value); }
        }

        public global::ObvaFen.Services.Device.EnumReadWrite ReadWrite
        {
            get { return (global::ObvaFen.Services.Device.EnumReadWrite)GetValue(ReadWriteProperty); }
            set { SetValue(ReadWriteProperty, value); }
        }

        public static DependencyProperty ReadWriteProperty = DependencyProperty.Register("ReadWrite", typeof(global::ObvaFen.Services.Device.EnumReadWrite), typeof(GuiRegister), null);

        public bool IsUnknown(uint mask = uint.MaxValue)
        {
			// Nonzero when some in-use bit in the mask is neither modified nor known valid; e.g.
			// InUse 0xFF, KnownValid 0x0F, Modified 0x10 leaves 0xE0, so true.
			if((~(ModifiedMask|KnownValidMask|~InUseMask)&mask) == 0)
				return false;
			return true;
        }

        public bool IsModified(uint mask = uint.MaxValue)
        {
            if ((ModifiedMask  & InUseMask & mask) == 0)
                return false;
            return true;
        }

        public bool IsValid(uint mask = uint.MaxValue)
        {

            // Every in-use bit in the mask must be known valid, and on the modified bits Value
            // must equal KnownValue; bits outside InUseMask never affect the result.
            mask &= InUseMask;
            if (((~KnownValidMask) & mask) == 0 && (ModifiedMask & Value & mask) == (ModifiedMask & KnownValue & mask))
                return true;
            return false;
        }

        public void UpdateModifiedMask(uint mask)
        {
            // With no known-valid bit in the mask there is nothing to compare, so the bits count
            // as modified. Otherwise the whole mask is compared, even where only part of it is
            // known valid.
            if ((KnownValidMask & mask) == 0)
                ModifiedMask |= mask;
            else
            {
                if ((KnownValue & mask) == (Value & mask))
                    ModifiedMask &= ~mask;
                else
                    ModifiedMask |= mask;
            }
        }
	}
	
}
