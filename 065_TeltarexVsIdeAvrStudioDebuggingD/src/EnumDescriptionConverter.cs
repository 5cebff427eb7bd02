using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	/// <summary>
	/// Texts of the hit count conditions, as the hit count column starts them.
	/// </summary>
	internal static class EnumDescriptionConverter
	{
		public static readonly Dictionary<enum_BP_PASSCOUNT_STYLE, string> MapHitCountToDescription = new Dictionary<enum_BP_PASSCOUNT_STYLE, string>
		{
			{ enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_NONE, "break always" },
			{ enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_EQUAL, "break when hit count is equal to " },
			{ enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_EQUAL_OR_GREATER, "break when hit count is greater than or equal to " },
			{ enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_MOD, "break when hit count is a multiple of " }
		};
	}
}
