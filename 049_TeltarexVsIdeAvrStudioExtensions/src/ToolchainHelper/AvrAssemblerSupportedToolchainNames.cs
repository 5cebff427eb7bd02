/*
 * Constants for the assembler toolchain. The identifier string is what the factory matches in
 * Create and Supported, and it is the only creatable name it reports.
 */
namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.ToolchainHelper
{
	using System.Collections.Generic;

	public class AvrAssemblerToolchainConstants
	{
        public const string ToolchainType = "AvrAssembler";
        public const string AssemblerTool = "avrasm2.exe";
	}

	static class ToolchainNames
	{
		internal const string AvrAssembler = "com.Teltarex.AVRAssembler";
		
		#region SupportedToolchainNames
		internal static IEnumerable<string> SupportedToolchainNames
		{
			get
			{
				// Each get builds a new one-entry list, so callers can change it without touching
				// other callers.
				return new List<string>
				{
					ToolchainNames.AvrAssembler,
				};
			}
		}
		#endregion
	}
}
