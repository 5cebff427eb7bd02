namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler
{
	using System;

	/// <summary>
	/// Help class for guids used in the package.
	/// </summary>
	static class GuidList
	{
		/// <summary>
		/// The package GUID is kept as a string constant because attribute arguments such as the
		/// Guid attribute on the package class must be compile-time constants.
		/// </summary>
		public const string GuidAvrAssemblerToolchainPkgString = "4ef81ed0-2355-4ec8-98b8-f72b79ee5d72";
		public const string GuidAvrAssemblerToolchainCmdSetString = "1c18d95a-afad-498e-8406-1553cdc9f928";
		/// <summary>
		/// Parsed once from the command-set string so the two always agree.
		/// </summary>
		public static readonly Guid GuidAvrAssemblerToolchainCmdSet = new Guid(GuidAvrAssemblerToolchainCmdSetString);        
	}
}
