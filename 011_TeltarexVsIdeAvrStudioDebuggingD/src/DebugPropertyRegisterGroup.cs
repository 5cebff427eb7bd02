/*
 * Debug property for a register-group node in the debugger's register view. When the group is
 * expanded, EnumChildren accepts only the CPU, device-register and FP group names. It sorts the
 * registers of the chosen group by name and formats each value as hex or as a floating-point
 * number. Each register is wrapped as a DebugPropertyRegister child. A missing name, a missing
 * register map or any other group name gives S_FALSE with a null enumerator.
 */
using System;
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;
using Microsoft.VisualStudio.Debugger.Interop;


namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
	internal class DebugPropertyRegisterGroup : DebugProperty
	{
		private Dictionary<string, RegistersContext> m_readRegs;

		public DebugPropertyRegisterGroup(DEBUG_PROPERTY_INFO info, DebugTarget target, Dictionary<string, RegistersContext> readRegs)
			: base(info, target)
		{
			m_readRegs = readRegs;
		}

		public override int EnumChildren(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, ref Guid guidFilter, enum_DBG_ATTRIB_FLAGS dwAttribFilter, string pszNameFilter, uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum)
		{
			ppEnum = null;

			if ((m_info.bstrName == null) || (m_readRegs == null))
			{
				return NativeMethods.S_FALSE;
			}

			if (!m_info.bstrName.Equals(Resources.RegisterGroupCPU) &&
			    !m_info.bstrName.Equals(Resources.RegisterGroupDeviceRegisters) && 
			    !m_info.bstrName.Equals(Resources.RegisterGroupFP))
			{
				return NativeMethods.S_FALSE;
			}

			// Keys are sorted with the default string comparer, so "r10" comes before "r2".
			SortedDictionary<string, RegistersContext> readRegs = new SortedDictionary<string, RegistersContext>();
			foreach (KeyValuePair<string, RegistersContext> regGroup in m_readRegs)
			{
				string name = regGroup.Key;
				// Registers are classified by first letter: "R16" is CPU, "D3" is FP, "SREG" is
				// status, and "SP" is excluded from status, so it lands among the device
				// registers; keys must be non-empty.
				char firstChar = Char.ToLower(name[0]);
				bool isStatusReg = (firstChar == 's') && (name.ToLower() != "sp");
				bool isCPUReg = firstChar == 'r';
				bool isFPReg = firstChar == 'd';
				
				if (m_info.bstrName.Equals(Resources.RegisterGroupCPU))
				{
					if (isCPUReg)
					{
						readRegs.Add(regGroup.Key, regGroup.Value);
					}
				}
				if (m_info.bstrName.Equals(Resources.RegisterGroupFP) && (isStatusReg || isFPReg))
				{
					// Two-character names are padded, so "d3" becomes "d03" and sorts before
					// "d10"; Add throws if a padded name equals a key already added.
					if (name.Length == 2)
					{
						name = name[0] + "0" + name[1];
					}
					readRegs.Add(name, regGroup.Value);
				}

				if (m_info.bstrName.Equals(Resources.RegisterGroupDeviceRegisters))
				{
					if (!isCPUReg && !isStatusReg && !isFPReg)
					{
						readRegs.Add(regGroup.Key, regGroup.Value);
					}
				}
			}

			DEBUG_PROPERTY_INFO[] debugProps = new DEBUG_PROPERTY_INFO[readRegs.Count];
			int i = 0;
			foreach(KeyValuePair<string, RegistersContext> regGroup in readRegs)
			{
				debugProps[i].dwFields = 0;
				debugProps[i].bstrFullName = regGroup.Key;
				debugProps[i].dwFields |= enum_DEBUGPROP_INFO_FLAGS.DBGPROP_INFO_FULLNAME;
				debugProps[i].bstrName = debugProps[i].bstrFullName;
				debugProps[i].dwFields |= enum_DEBUGPROP_INFO_FLAGS.DBGPROP_INFO_NAME;
				// Only the CPU and device groups set a type; FP children have none.
				if (m_info.bstrName.Equals(Resources.RegisterGroupCPU)) 
				{
					debugProps[i].bstrType = Resources.CPURegisterType;
					debugProps[i].dwFields |= enum_DEBUGPROP_INFO_FLAGS.DBGPROP_INFO_TYPE;
				}
				if (m_info.bstrName.Equals(Resources.RegisterGroupDeviceRegisters))
				{
					debugProps[i].bstrType = Resources.DeviceRegisterType;
					debugProps[i].dwFields |= enum_DEBUGPROP_INFO_FLAGS.DBGPROP_INFO_TYPE;
				}

				ulong val = regGroup.Value.m_val;
				if (regGroup.Key == "PC" && m_target != null && m_target.Device != null && m_target.Device.Architecture != null && m_target.Device.Architecture.Contains("AVR8"))
				{
					// On AVR8 devices the PC is halved for display, so a raw value of 0x0200 shows
					// as 0x0100.
					val = val / 2;
				}
				// The size checks run before the float check, so a 1-byte value of 10 shows as
				// "0x0A" and any 2-byte value shows as hex even when it is flagged as a float.
				if (regGroup.Value.GetSize() == 1)
				{
					debugProps[i].bstrValue = String.Format("0x{0:X2}", val);
				}
				else if (regGroup.Value.GetSize() == 2)
				{
					debugProps[i].bstrValue = String.Format("0x{0:X4}", val);
				}
				else if (regGroup.Value.IsFloat())
				{
					int regSize = regGroup.Value.GetSize();
					// A float register is rebuilt from its bytes: 4 bytes decode as a single and
					// any other size as a double, and the "F" format prints two decimal places.
					byte[] bytes = RegistersContext.ToByteArray(val, regSize);
					if (bytes == null)
					{
						debugProps[i].bstrValue = "error";
					}
					else if (regSize == 4)
					{
						debugProps[i].bstrValue = BitConverter.ToSingle(bytes, 0).ToString("F");
					}
					else
					{
						debugProps[i].bstrValue = BitConverter.ToDouble(bytes, 0).ToString("F");
					}
				}
				else
				{
					debugProps[i].bstrValue = String.Format("0x{0:X8}", val);
				}
				debugProps[i].dwFields |= enum_DEBUGPROP_INFO_FLAGS.DBGPROP_INFO_VALUE;

				debugProps[i].pProperty = new DebugPropertyRegister(debugProps[i], m_target, regGroup.Value);
				i++;
			}

			ppEnum = new DebugPropertyInfoEnumDirect(debugProps);

			return NativeMethods.S_OK;
		}
	}
}
