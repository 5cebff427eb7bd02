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

        /// <summary>
        /// The text with $(PackRepoDir) replaced by the pack repository the PackRepoDir setting names;
        /// unchanged when the setting is not there.
        /// </summary>
        public static string NormalizePackPath(this string path)
        {
            string packRepoDir = System.Environment.GetEnvironmentVariable("PackRepoDir");
            if (path == null || string.IsNullOrEmpty(packRepoDir))
            {
                return path;
            }
            return path.Replace("$(PackRepoDir)", packRepoDir);
        }
    }
}
