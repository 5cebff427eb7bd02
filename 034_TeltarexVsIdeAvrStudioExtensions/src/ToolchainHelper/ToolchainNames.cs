#region Using directives

using System.Collections.Generic;

#endregion

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper
{
	/// <summary>
	/// Toolchain names
	/// </summary>
	public static class ToolchainNames
	{
		/// <summary>
		/// AvrGCC 8-bit C programming language toolchain name.
		/// </summary>
		public const string AvrGcc8BitC = "com.Teltarex.AVRGCC8.C";

		/// <summary>
		/// AvrGCC 8-bit C++ programming language toolchain name.
		/// </summary>
		public const string AvrGcc8BitCpp = "com.Teltarex.AVRGCC8.CPP";

		/// <summary>
		/// AvrGCC 32-bit C programming language toolchain name.
		/// </summary>
		public const string AvrGcc32BitC = "com.Teltarex.AVRGCC32.C";

		/// <summary>
		/// AvrGCC 32-bit C++ programming language toolchain name.
		/// </summary>
		public const string AvrGcc32BitCpp = "com.Teltarex.AVRGCC32.CPP";

		internal static IEnumerable<string> SupportedToolchainNames
		{
			// A new list is built on every call, so callers may change it without affecting
			// others.
			get { return new List<string> { AvrGcc32BitC, AvrGcc32BitCpp, AvrGcc8BitC, AvrGcc8BitCpp }; }
		}
	}
}
