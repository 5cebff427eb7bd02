namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.Toolchain
{
	using global::ObvaFen.Library.Toolchain;
	using global::ObvaFen.Services;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using Microsoft.VisualStudio.ExtensionManager;
	using Microsoft.VisualStudio.Shell;

	internal static class LocalPath
	{

		internal static string AssemblerToolchain
		{
			get
			{
				// Returns the directory of the first content location of the named extension, or
				// of this assembly when the extension manager is unavailable.
				var path = string.Empty;

				// See if we can get the extension installed path from extension manager
				var vsEm = Package.GetGlobalService(typeof (SVsExtensionManager)) as IVsExtensionManager;

				//this call is going to return me the installed path of the toolchain
				//extension
				if (null != vsEm)
					path = Path.GetDirectoryName(vsEm.GetEnabledExtensionContentLocations("AVRAssembler_ToolChain_2.0").FirstOrDefault());
				else
					path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

				return path;
			}
		}
	}
}
