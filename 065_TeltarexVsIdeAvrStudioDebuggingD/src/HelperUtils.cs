using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	/// <summary>
	/// Number texts of the dialogs and lists, and the location checks.
	/// </summary>
	internal static class HelperUtils
	{
		internal const string LocalVariableWarning = "Data breakpoints on local variables can result in false hits due to reuse of stack memory. Suggestion to declare it as static for debugging purpose.";

		/// <summary>
		/// "0x" and the value in upper-case hex of at least the given digits; empty for no value.
		/// </summary>
		public static string GetHexString(object value, long digits)
		{
			return value == null ? "" : string.Format(CultureInfo.InvariantCulture, "0x{0:X" + digits + "}", value);
		}

		/// <summary>
		/// Reads a number as hex with a 0x prefix, else as decimal.
		/// </summary>
		public static bool TryParse(string text, out uint value)
		{
			value = 0;
			ulong result;
			if (!TryParse(text, out result) || result > uint.MaxValue)
				return false;
			value = (uint)result;
			return true;
		}

		public static bool TryParse(string text, out int value)
		{
			value = 0;
			ulong result;
			if (!TryParse(text, out result) || result > uint.MaxValue)
				return false;
			value = unchecked((int)(uint)result);
			return true;
		}

		private static bool TryParse(string text, out ulong value)
		{
			value = 0;
			if (string.IsNullOrEmpty(text))
				return false;
			text = text.Trim();
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return ulong.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
			return ulong.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value);
		}

		/// <summary>
		/// The compared data as hex bytes, most significant first, with "xx" for each byte the mask leaves out.
		/// </summary>
		public static string GetMaskedDataString(int data, int mask, int byteCount)
		{
			byteCount = byteCount == 0 ? 4 : byteCount;
			string text = "0x";
			for (int i = byteCount - 1; i >= 0; i--)
			{
				text += ((mask >> (i * 8)) & 0xFF) == 0 ? "xx" : ((data >> (i * 8)) & 0xFF).ToString("X2", CultureInfo.InvariantCulture);
			}
			return text;
		}

		/// <summary>
		/// A location that names no symbol of fixed address (a local variable) gets a warning.
		/// </summary>
		public static bool LocationResolutionHasWarning(string location, out string warning)
		{
			warning = null;
			if (string.IsNullOrEmpty(location))
				return false;
			bool isAddress;
			var symbol = ExpressionUtils.GetSymbolInfo(location, out isAddress);
			if (isAddress || symbol != null || ExpressionUtils.Evaluate("&" + location) == 0)
				return false;
			warning = LocalVariableWarning;
			return true;
		}

		/// <summary>
		/// Each value of the enum with its Description, or its name where it has none.
		/// </summary>
		public static IEnumerable<KeyValuePair<string, string>> GetAllValuesAndDescriptions<T>()
		{
			return Enum.GetNames(typeof(T)).Select(name =>
			{
				var attribute = typeof(T).GetField(name).GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
				return new KeyValuePair<string, string>(name, attribute != null ? attribute.Description : name);
			}).ToList();
		}
	}
}
