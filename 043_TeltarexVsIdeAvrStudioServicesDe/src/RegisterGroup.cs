/*
 * Holds a group of registers, nested groups and modes from a device description. Its internal copy
 * constructor builds a deep copy: each register goes through Register's copy constructor, each
 * mode through Mode's, and each nested group through this constructor recursively. The address
 * space object is shared between the copies, not duplicated.
 */
using System.Collections.Generic;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
	/// <summary>
	/// This class represent a register group and all necessary infos to build a full register 
	/// group description
	/// </summary>
	class RegisterGroup : IRegisterGroup
	{
		public RegisterGroup()
		{
			this.Registers = new List<IRegister>();
			this.RegisterGroups = new List<IRegisterGroup>();
			this.Modes = new List<IMode>();
		}
		public string Name
		{
			get;
			internal set;
		}
		public string Caption
		{
			get;
			internal set;
		}
		public string Icon
		{
			get;
			internal set;
		}
		public string Doc
		{
			get;
			internal set;
		}
		public uint Address
		{
			set;
			get;
		}
		public uint Size
		{
			get;
			internal set;
		}
		public IList<IRegister> Registers
		{
			get;
			internal set;
		}

        /// <summary>
        /// Represent the address space
        /// </summary>
		public IAddressSpace AddressSpace
		{
			get;
			set;
		}

		public IList<IRegisterGroup> RegisterGroups
		{
			get;
			internal set;
		}

		public IList<IMode> Modes
		{
			get;
			internal set;
		}
		internal RegisterGroup(IRegisterGroup org)
		{
			this.Name = org.Name;
			this.Size = org.Size;
			this.Caption = org.Caption;
			this.Icon = org.Icon;
			this.Doc = org.Doc;
			this.AddressSpace = org.AddressSpace;
			this.Address = org.Address;
            this.Registers = new List<IRegister>();
			// The foreach casts each element to Register, and the modes loop below casts to Mode,
			// so other implementations of IRegister or IMode throw InvalidCastException.
			foreach (Register r in org.Registers)
			{
				this.Registers.Add(new Register(r));
			}
            this.Modes = new List<IMode>();
            foreach (Mode m in org.Modes)
            {
                this.Modes.Add(new Mode(m));
            }
			IList<IRegisterGroup> allRegGroup = new List<IRegisterGroup>();
			// Recursion copies the whole tree of nested groups. The org argument must not be null,
			// since its members are read without a check.
			foreach (IRegisterGroup rg in org.RegisterGroups)
			{
				allRegGroup.Add(new RegisterGroup(rg));
			}
			this.RegisterGroups = allRegGroup;
		}
		public override string ToString()
		{
			return this.Name;
		}

	}
}
