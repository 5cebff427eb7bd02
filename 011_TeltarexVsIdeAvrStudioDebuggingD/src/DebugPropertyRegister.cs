/*
 * Writes a value typed in the debugger's property view into a target register. The string is
 * parsed in the requested radix and scaled when the register is the PC on an AVR8 device. It is
 * then written through the register context, and on success it becomes the displayed value. Parse
 * failures, float registers and a missing context all return S_FALSE.
 */
using System;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
	internal class DebugPropertyRegister : DebugProperty
	{
		private readonly RegistersContext m_registerContext;

		public DebugPropertyRegister(DEBUG_PROPERTY_INFO info, DebugTarget target, RegistersContext registerContext) :
			base(info, target)
		{
			m_registerContext = registerContext;
		}

		public override int SetValueAsString(string pszValue, uint dwRadix, uint dwTimeout)
		{
			if (m_registerContext != null)
			{
				try
				{
					// A radix of 0 falls back to 16, so "1F" parses as 31.
					if (dwRadix == 0)
					{
						dwRadix = 16;
					}

					// Float registers are refused before parsing, because the value is converted
					// only as an unsigned integer.
					if (m_registerContext.IsFloat())
					{
						return VSConstants.S_FALSE;
					}
					var value = Convert.ToUInt64(pszValue, (int)dwRadix);

					// Only the register named "PC" on a device whose architecture contains "AVR8"
					// is doubled, e.g. entering 100 in hex writes 0x200; every other register is
					// written unchanged.
					if (m_registerContext.GetName() == "PC" && m_target != null && m_target.Device != null && m_target.Device.Architecture != null
						&& m_target.Device.Architecture.Contains("AVR8"))
					{
						value *= 2;
					}

					if (!m_registerContext.Set(value))
					{
						const string logMessage = @"SetRegisters, failed";
						ATServiceProvider.StatusService.ReportStatus(new global::ObvaFen.Services.Status(20000, global::ObvaFen.Services.StatusSeverity.Error, logMessage));
						return VSConstants.S_FALSE;
					}
					// The displayed text is replaced only after Set succeeds, so a failed write
					// keeps the old value.
					m_info.bstrValue = pszValue;
					return VSConstants.S_OK;
				}
				catch (FormatException)
				{
					return VSConstants.S_FALSE;
				}
				catch (OverflowException)
				{
					return VSConstants.S_FALSE;
				}
			}
			return VSConstants.S_FALSE;
		}
	}
}
