using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// IO Peripheral class
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class Peripheral: IPeripheral
    {
        /// <summary>
        /// Both lists start empty. PropertyGroups and Parameters stay null.
        /// </summary>
        public Peripheral()
        {
            RegisterGroups = new List<IRegisterGroup>();
            ValueGroups = new List<IValueGroup>();
        }

        /// <summary>
        /// Constructs an instance of Peripheral with the given values.
        /// </summary>
        /// <param name="name">Name of the peripheral.</param>
        /// <param name="caption">Caption of the peripheral.</param>
        /// <param name="module">The module associated with the device.</param>
        internal Peripheral(string name, string caption, IModule module)
        {
            Name = name;
            Caption = caption;
            // With a null module, RegisterGroups and ValueGroups stay null.
            // SetRegisterGroupMapping allows for that.
            if (module != null)
            {
                Doc = module.Doc;
                RegisterGroups = new List<IRegisterGroup>();
                foreach (var registerGroup in module.RegisterGroups)
                {
                    // Each register group is wrapped in a new RegisterGroup, so address changes
                    // made later are applied to these wrappers. ValueGroups below is assigned
                    // directly, without wrapping.
                    RegisterGroups.Add(new RegisterGroup(registerGroup));
                }
                ValueGroups = module.ValueGroups;
            }
        }

        /// <summary>
        /// Sets the register group address and address space. It also tries to find the register group with the supplied name
        /// and sets the address space and address for the found register group. If no such register group exists with the same name
        /// it ignores the operation, and does not create a new register group with that name.
        /// </summary>
        /// <param name="registerGroupName">Name of the register group</param>
        /// <param name="addressSpace">Address space of the register group.</param>
        /// <param name="offset">Address or offset of the register group.</param>
        internal void SetRegisterGroupMapping(string registerGroupName, IAddressSpace addressSpace, uint offset)
        {
            if (RegisterGroups != null)
            {
                foreach (var registerGroup in RegisterGroups)
                {
                    // Only the first group with that exact, case-sensitive name is mapped.
                    if (registerGroup.Name.Equals(registerGroupName))
                    {
                        registerGroup.Address = offset;
                        registerGroup.AddressSpace = addressSpace;
                        if (registerGroup.RegisterGroups == null)
                        {
                            break;
                        }
                        foreach (var subRegisterGroup in registerGroup.RegisterGroups)
                        {
                            // Sub-groups are stored relative to their parent, so the offset is
                            // added and not assigned. Mapping the same group twice adds the offset
                            // twice.
                            subRegisterGroup.Address += offset;
                            subRegisterGroup.AddressSpace = addressSpace;
                        }
                        break;
                    }
                }
            }
        }

        public string Name { get; internal set; }

        public string Caption { get; internal set; }

        public string Doc { get; internal set; }

        public IList<IRegisterGroup> RegisterGroups { get; internal set; }

        public IList<IPropertyGroup> PropertyGroups { get; internal set; }

        public IList<IValueGroup> ValueGroups { get; internal set; }
        public IDictionary<String,String> Parameters { get; internal set; }

        public override string ToString()
        {
            return Name;
        }

        #region Members kept for existing clients
        /// <summary>
        /// Start-Address of the I/O register file. This is an absolute address in the 
        /// memory that the device pretends to see.
        /// </summary>
        [Obsolete("Use register group's address ")]
        public int Offset { get; internal set; }
        /// <summary>
        /// A information set about the registers in a dedicated module of the device.
        /// </summary>
        [Obsolete("Use RegisterGroups")]
        public List<Register> Registers { get; internal set; }
       
        /// <summary>
        /// Gets the icon associated with this peripheral.
        /// </summary>
        [Obsolete("Use RegisterGroups icon")]
        public string Icon { get; internal set; }
        #endregion
    }
}
