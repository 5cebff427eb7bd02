/*
 * Holds one register of a device description with its address, size, access rights, bitfields and
 * modes. The copy constructor makes new bitfield and mode lists that hold the same elements. When
 * the mask was never set, it is derived from the bitfields or from the register size.
 */
using System;
using System.Collections.Generic;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
	/// <summary>
	/// This class represent a register and all necessary infos to build a full register description
	/// </summary>
	class Register : IRegister
	{
		public Register()
		{
			this.Bitfields = new List<IBitfield>();
			this.Modes = new List<IMode>();
		}

		public Register(IRegister other)
		{
			this.Bitfields = new List<IBitfield>();
			if (other != null)
			{
				this.Name = other.Name;
				this.Text = other.Text;
				this.Address = other.Address;
				this.Offset = other.Offset;
				this.Size = other.Size;
				this.InitVal = other.InitVal;
				this.Mask = other.Mask;
				this.ReadWrite = other.ReadWrite;
				this.Access = other.Access;
				this.Bitfields = new List<IBitfield>(other.Bitfields);
				this.Icon = other.Icon;
				this.Modes = new List<IMode>(other.Modes);
			}
		}

		public string Name
		{
			get;
			internal set;
		}

		public string Text
		{
			get;
			internal set;
		}

		public uint Address
		{
			set;
			get;
		}

		public string AddressSpace
		{
			get;
			set;
		}

		public uint Offset
		{
			get;
			internal set;
		}

		// In bytes
		public uint Size
		{
			get;
			internal set;
		}
        
		public int InitVal
		{
			get;
			internal set;
		}

        // mask value = sum of all fields masks

        private uint m_mask;
		public uint Mask
		{
			get
			{
				// A mask of zero counts as unset, so it is recomputed on each read until it
				// becomes nonzero. The foreach casts every bitfield to Bitfield, so any other
				// IBitfield type throws InvalidCastException.
				if (m_mask == 0u)
				{
					foreach(Bitfield field in this.Bitfields)
					{
						m_mask |= field.Mask;
					}
					// If no bitfield defines a mask, set mask to all bits.
					if (m_mask == 0u)
					{
						const uint bits = 8u;
						// For example, Size 1 gives 2^8 - 1 = 255 and Size 2 gives 65535, a mask
						// covering every bit of the register.
						m_mask = (uint)System.Math.Pow(2, Size * bits) - 1u;
					}
				}

				return m_mask;
			}

			internal set
			{
				m_mask = value;
			}
		}

		public EnumReadWrite ReadWrite
		{
			get;
			internal set;
		}

		public EnumRegisterAccess Access
		{
			get;
			internal set;
		}
        
		public IList<IBitfield> Bitfields
		{
			get;
			internal set;
		}

		public string Icon
		{
			get;
			internal set;
		}

        public IList<IMode> Modes
        {
            get;
            internal set;
        }

        private const uint s_bits = 8;

		public override string ToString()
		{
			return this.Name;
		}
	}
}
