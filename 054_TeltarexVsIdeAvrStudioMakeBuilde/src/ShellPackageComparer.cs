/*
 * Sorts shell packages by name using culture-sensitive string.Compare, where a null name sorts
 * first.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
	internal class ShellPackageComparer : IComparer<ShellPackage>
	{
		[DebuggerStepThrough]
		public int Compare(ShellPackage x, ShellPackage y)
		{
			return string.Compare(x.PackageName, y.PackageName);
		}

	}
}
