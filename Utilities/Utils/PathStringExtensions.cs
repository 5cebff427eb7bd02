// Path text helpers of the makefile builder and the component actions.
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class PathStringExtensions
    {
        /// <summary>
        /// The path with a separator at its end, so a Uri takes its last folder as a folder.
        /// </summary>
        public static string AddEndingSeparator(this string path)
        {
            if (path.EndsWith("\\") || path.EndsWith("/"))
            {
                return path;
            }
            return path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The path with forward slashes only, as make and relative Uris write it.
        /// </summary>
        public static string NormalizeSeparator(this string path)
        {
            return path.Replace('\\', '/');
        }
    }
}
