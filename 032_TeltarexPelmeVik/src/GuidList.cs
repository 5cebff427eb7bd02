/*
 * Holds the package and command-set identifiers as string constants, with the command set also
 * parsed once into a Guid.
 */
using System;

namespace Teltarex.PelmeVik
{
	static class GuidList
	{
		public const string guidPelmeVikPkgString = "B624D6C6-CB86-4887-A57F-327D248085A9";
		public const string guidPelmeVikCmdSetString = "aaab1a53-6eb6-4ead-9e52-c3a2503d2cc0";
		public static readonly Guid guidPelmeVikCmdSet = new Guid(guidPelmeVikCmdSetString);
	};
}
