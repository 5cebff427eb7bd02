namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC
{
	using System;

	/// <summary>
	/// Provides access to the unique ids used by various elements
	/// throughout the package.
	/// </summary>
	internal static class GuidList
	{
		/// <summary>
		/// Unique identifier string for the AS ADK package.
		/// </summary>
		public const string GuidAvrGccToolchainProviderPkgString = "a3796ad3-98fe-4e60-bd15-57100d343560";

		/// <summary>
		/// Unique identifier string for the AS ADK command set.
		/// </summary>
		public const string GuidAvrGccToolchainProviderCmdSetString = "3d5d0a14-944c-4709-afe5-4571baaa4c09";

		/// <summary>
		/// Unique 'Guid' for the AVR GCC Toolchain provider command set.
		/// </summary>
		public static readonly Guid GuidAvrGccToolchainProviderCmdSet = new Guid(GuidAvrGccToolchainProviderCmdSetString);
	}
}
