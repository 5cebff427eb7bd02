/*
 * A live holder for one register in the I/O view. It keeps the current value next to the device
 * description (IRegister) and the owning register group, and reads name, address, mask, size,
 * bitfields and modes from that description. Each assignment to Value records the prior value,
 * counts the update and raises notifications, which the register and bitfield view models turn
 * into full refreshes.
 */
using ObvaFen.Services.Device;
using System.Collections.Generic;
using System.ComponentModel;


namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    // Representation of a single register for the IOView extension
    internal class RegisterInstance : INotifyPropertyChanged
    {
        // Name of this register
        public string Name => Register.Text;
        // Shortname for this register
        public string Shortname => Register.Name;

        uint m_value;
        public uint Value
        {
            get
            {
                return this.m_value;
            }
            set
            {
                // The order matters. PreviousValue takes the old value before it is overwritten.
                // Updates is then incremented, which raises "Updates", and "Value" is raised last.
                // Assigning an unchanged value still counts as an update and notifies, so one
                // assignment raises two events.
                this.PreviousValue = this.m_value;
                this.m_value = value;
                this.Updates++;
                this.NotifyChange("Value");
            }
        }

        private uint m_updates;
        public uint Updates
        {
            get
            {
                return m_updates;
            }
            set
            {
                m_updates = value;
                this.NotifyChange("Updates");
            }
        }
        // Absolute address of this register
        public uint Address => Register.Address;

        /// <summary>
        /// The address space comes from the register group, so RegisterGroup must be set before
        /// this is read.
        /// </summary>
        public IAddressSpace AddressSpace => RegisterGroup.AddressSpace;

        // Bitmask for this register
        public uint Mask => Register.Mask;

        // Size in bytes for this register
        public uint Size => Register.Size;

        public string Icon => Register.Icon;

        public IList<IBitfield> Bitfields => Register.Bitfields;

        public IList<IMode> Modes => Register.Modes;

        public Peripheral Peripheral { get; set; }

        public IRegister Register { get; set; }

        public IRegisterGroup RegisterGroup { get; set; }

        internal uint Bits { get; set; }

        /// <summary>
        /// For example, Shortname "PORTB" gives "register:PORTB".
        /// </summary>
        public string F1HelpString => $"register:{Shortname}";

        #region Constructor
        public RegisterInstance(Peripheral per, IRegisterGroup regGroup, IRegister reg, uint value, uint bits)
        {
            Peripheral = per;
            RegisterGroup = regGroup;
            Register = reg;
            // The constructor writes the field directly, so the initial value leaves PreviousValue
            // at 0, leaves Updates at 0 and raises no event.
            m_value = value;
            Bits = 8;
        }
        #endregion

        #region Methods
        public override string ToString()
        {
            return this.Name;
        }

        private void NotifyChange(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        internal uint PreviousValue { get; set; }

        #endregion

    }
}
