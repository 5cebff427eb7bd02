using System;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.ITDExtensions;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	/// <summary>
	/// The kind of data breakpoint the current target takes: the simulator, else by the device's
	/// architecture and the tool's interface.
	/// </summary>
	internal static class DataBreakpointConfigSelector
	{
		public static DataBreakpointConfigType GetConfigType()
		{
			var service = ATServiceProvider.GetService<STargetService, ITargetService>();
			var target = service == null ? null : service.GetCurrentTarget();
			if (target == null)
				return DataBreakpointConfigType.Generic;
			if (target.IsSimulator())
				return DataBreakpointConfigType.Simulator;
			return GetConfigType(target.Device == null ? null : target.Device.Architecture, target.Interface);
		}

		internal static DataBreakpointConfigType GetConfigType(string architecture, string iface)
		{
			if (string.Equals(iface, "UPDI", StringComparison.OrdinalIgnoreCase))
				return DataBreakpointConfigType.SerialUpdi;
			architecture = (architecture ?? "").ToUpperInvariant();
			if (architecture.StartsWith("CORTEX", StringComparison.Ordinal) || architecture.StartsWith("ARM", StringComparison.Ordinal))
				return DataBreakpointConfigType.ARM;
			if (architecture.StartsWith("AVR32", StringComparison.Ordinal) || architecture.StartsWith("UC3", StringComparison.Ordinal))
				return DataBreakpointConfigType.UC3;
			if (architecture.Contains("XMEGA"))
				return DataBreakpointConfigType.XMega;
			if (architecture == "AVR8")
				return DataBreakpointConfigType.Mega;
			return DataBreakpointConfigType.Generic;
		}
	}
}
