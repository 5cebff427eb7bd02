using System.IO;
using System.Reflection;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain
{
    /// <summary>
    /// Provides the location of the toolchain provider, where its Resources data files lie.
    /// </summary>
    public static class GccToolchainMetadataProvider
    {
        /// <summary>
        /// The folder the provider is installed in: the folder of this assembly.
        /// </summary>
        internal static string LocalPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
