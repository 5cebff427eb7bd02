/*
 * Pairs a shell utilities package's display name with its folder path, both set at construction.
 */
namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
	internal class ShellPackage
	{
		internal string PackageName { get; set; }

		internal string PackagePath { get; set; }

		internal ShellPackage(string packageName, string packagePath)
		{
			PackageName = packageName;
			PackagePath = packagePath;
		}
	}
}
