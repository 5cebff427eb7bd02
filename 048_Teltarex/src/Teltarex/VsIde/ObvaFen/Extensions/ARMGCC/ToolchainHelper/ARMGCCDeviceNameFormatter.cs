using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper
{
	/// <summary>
	/// Formats device and core names for use with the ARM GCC toolchain.
	/// Device names get a leading "AT" removed, ':' replaced by '_' and are wrapped as __NAME__ so they can be used as make file tokens.
	/// </summary>
	internal static class ARMGCCDeviceNameFormatter
	{
		/// <summary>
		/// Core names are matched case-insensitively. Only CORTEX_M3 is mapped; any other core
		/// yields an empty string.
		/// </summary>
		private static readonly Dictionary<string, string> ARMGccCoreDictionary;

		static ARMGCCDeviceNameFormatter()
		{
			ARMGccCoreDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            ARMGccCoreDictionary.Add("CORTEX_M3", "cortex-m3");
        }

		public static string GetGccFriendlyName(string core)
		{
			string coreName = string.Empty;
			if (ARMGccCoreDictionary.Keys.Any(key => string.Equals(key, core, StringComparison.OrdinalIgnoreCase)))
			{
				coreName = ARMGccCoreDictionary[core];
			}
			return coreName;
		}

		public static string GetFormattedDeviceName(string deviceName)
		{
			// Throws on a null name. Names without the AT prefix are returned trimmed but
			// otherwise unchanged, with no colon replacement and no wrapping.
			string formattedName = deviceName.Trim();
			if (formattedName.StartsWith("AT", StringComparison.InvariantCultureIgnoreCase))
			{
				// For example, "ATSAM3X8E:A" becomes "__SAM3X8E_A__".
				formattedName = formattedName.Remove(0, 2).Replace(":", "_");
				return "__" + formattedName + "__";
			}
			return formattedName;
		}
	}
}
