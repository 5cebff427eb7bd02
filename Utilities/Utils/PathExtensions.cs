// Path helpers.
namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class PathExtensions
    {
        /// <summary>
        /// The path with forward slashes only, as make files and pack macros write paths.
        /// </summary>
        public static string NormalizeSeparator(this string path)
        {
            return path.Replace('\\', '/');
        }
    }
}
