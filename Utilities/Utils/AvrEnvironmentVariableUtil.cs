// The build tasks put tool folders on this process's PATH while they run and take them off again.
using System;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class AvrEnvironmentVariableUtil
    {
        private const string PathVariable = "PATH";

        /// <summary>
        /// Puts the folder first on PATH unless it is there already.
        /// </summary>
        public static void SetPathVariable(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            var current = Environment.GetEnvironmentVariable(PathVariable) ?? string.Empty;
            if (Split(current).Any(p => SamePath(p, path)))
            {
                return;
            }
            Environment.SetEnvironmentVariable(PathVariable, path + System.IO.Path.PathSeparator + current);
        }

        /// <summary>
        /// Takes every entry of the folder off PATH.
        /// </summary>
        public static void RemoveFromEnvironmentPathVariable(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            var current = Environment.GetEnvironmentVariable(PathVariable) ?? string.Empty;
            var kept = Split(current).Where(p => !SamePath(p, path));
            Environment.SetEnvironmentVariable(PathVariable, string.Join(System.IO.Path.PathSeparator.ToString(), kept));
        }

        private static string[] Split(string value)
        {
            return value.Split(new[] { System.IO.Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static bool SamePath(string a, string b)
        {
            return string.Equals(a.Trim().TrimEnd('\\', '/'), b.Trim().TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }
    }
}
