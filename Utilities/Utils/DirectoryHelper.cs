// Folder helpers: paths relative to a folder, and the user's projects location that the install sets.
using System;
using System.IO;
using Microsoft.Win32;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// The path of <paramref name="filePath"/> relative to <paramref name="folder"/>; a path on another
        /// drive, or one that is not rooted, is returned as it is.
        /// </summary>
        public static string GetFilePathRelativeTo(string folder, string filePath)
        {
            if (string.IsNullOrEmpty(folder) || !Path.IsPathRooted(filePath) || !Path.IsPathRooted(folder))
            {
                return filePath;
            }
            var sep = Path.DirectorySeparatorChar.ToString();
            var folderUri = new Uri(Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + sep);
            var fileUri = new Uri(Path.GetFullPath(filePath));
            if (folderUri.Scheme != fileUri.Scheme || !string.Equals(Path.GetPathRoot(folderUri.LocalPath), Path.GetPathRoot(fileUri.LocalPath), StringComparison.OrdinalIgnoreCase))
            {
                return filePath;
            }
            var relative = Uri.UnescapeDataString(folderUri.MakeRelativeUri(fileUri).ToString());
            return relative.Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// VisualStudioProjectsLocation of this install's user settings, else Documents\&lt;DisplayName&gt;\&lt;version&gt;.
        /// </summary>
        public static string GetProjectsLocation()
        {
            var ver = Installation.GetVersionKeyName();
            if (ver != null)
            {
                using (var key = Registry.CurrentUser.OpenSubKey(Installation.StudioRegistryKey + "\\" + ver))
                {
                    var location = key == null ? null : key.GetValue("VisualStudioProjectsLocation") as string;
                    if (!string.IsNullOrEmpty(location))
                    {
                        return Environment.ExpandEnvironmentVariables(location);
                    }
                }
            }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Branding.DisplayName, Branding.Version.ToString(2));
        }
    }
}
