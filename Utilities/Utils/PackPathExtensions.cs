using System.IO;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class PackPathExtensions
    {
        /// <summary>
        /// Writes the path's folder separators the way the host's file system reads them.
        /// </summary>
        public static string NormalizePackPath(this string path)
        {
            return path == null ? null : path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
