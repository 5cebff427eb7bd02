using System.Collections.Generic;
using ObvaFen.Services.Device;
using MOTableItem = Teltarex.VsIde.AvrStudio.Debugging.IoView.GenericPeripheralViewModel;

using TOwner = Teltarex.VsIde.AvrStudio.Debugging.IoView.IoViewModel;
using System.Windows;
using System.Windows.Threading;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    /// <summary>
    /// Wraps one register instance for the register list, passing its name, address, mask and
    /// current and previous values straight through. When constructed, it builds one bitfield child
    /// view model for each bitfield of the register.
    /// </summary>
    class RegisterViewModel : GenericRegisterViewModel
    {
        public RegisterViewModel(IoViewModel parentModel, RegisterInstance register)
            : base(parentModel, register)
        {
            SetupBitfields();
        }

        private void SetupBitfields() // Setup bitfield children
        {
            var bfmos = new List<RegisterBitfieldViewModel>();
            foreach (var bf in Register.Bitfields)
            {
                // Each child gets the same parent model and register, so it reads the live
                // register value.
                var bfmo = new RegisterBitfieldViewModel(ViewModel, Register, bf);
                bfmos.Add(bfmo);
            }
            Children = bfmos;
        }

        public override string ToolTip
        {
            get { return Register.Name; }
        }

        public override string Header
        {
            get { return Register.Shortname; }
        }

        public string Description
        {
            get { return Register.Name; }
        }

        public uint Bits
        {
            // Total width in bits: Bits 8 with Size 2 gives 16.
            get { return Register.Bits * Register.Size; }
        }

        public uint Mask
        {
            get { return Register.Mask; }
        }

        public override uint Address
        {
            get { return Register.Address; }
        }

        public uint PreviousValue
        {
            get { return Register.PreviousValue; }
        }

        public override uint Value
        {
            get { return Register.Value; }
        }

        public uint ChangedBits
        {
            // Set bits mark what changed since the previous value: 0x0F then 0x0B gives 0x04, so
            // only bit 2 changed.
            get { return PreviousValue ^ Value; }
        }
    }
}
