/*
 * Holds one GUID string as a compile-time constant, shared internally.
 */
using System.ComponentModel.Design;

namespace ToolchainProvider
{
	internal static class GuidList
	{
		public const string guidAvrStudioToolchainExtensionPackageString = "44caabd0-f67b-46b7-af4d-6b9f9b080f98";
	};

}
