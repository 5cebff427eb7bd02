using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Shared = Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.ExpressionUtils;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	/// <summary>
	/// Expressions on the current target as the dialogs read them: the target service's helpers and a symbol's data type.
	/// </summary>
	internal static class ExpressionUtils
	{
		public static ulong Evaluate(string expression)
		{
			return Shared.Evaluate(expression);
		}

		public static SymbolInfo GetSymbolInfo(string expression, out bool isAddress)
		{
			return Shared.GetSymbolInfo(expression, out isAddress);
		}

		/// <summary>
		/// The type class of the symbol a location names; false for an address or an unknown name.
		/// </summary>
		public static bool GetDatatypeofSymbol(string location, out string type)
		{
			bool isAddress;
			SymbolInfo symbol = GetSymbolInfo(location, out isAddress);
			type = symbol == null ? null : ((TypeClass)symbol.TypeClass).ToString();
			return type != null;
		}
	}
}
