/*
 * Holds the package, project factory and command set GUIDs as constant strings for use in
 * attributes, and parses the factory and command set strings into Guid values. The package string
 * equals the Guid attribute on AssemblerPackage.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
	/// <summary>
	/// Provide access to all guids
	/// </summary>
	internal static class GuidList
	{
	    public const string guidAssemblerPkgString = "59B1D629-9DCC-43ed-A0FD-8AB0E4D622AB";
		public const string guidAssemblerFactoryString = "18226A42-8477-4023-8AD2-40C49DA407C9";
		public const string guidAssemblerCmdSetString = "8f42ab85-11d0-441a-a352-bfab423f387b";

		public static readonly Guid guidAssemblerFactory = new Guid(guidAssemblerFactoryString);
		public static readonly Guid guidAssemblerCmdSet = new Guid(guidAssemblerCmdSetString);
	};
}
