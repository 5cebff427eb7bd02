// Path and text helpers of the pack component actions: project paths are written with '/', and
// include and library folders are relative to the build folder ("../config").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Acme.Utils
{
    public static class Utilities
    {
        public static string ReplaceWithAltDirectorySeparator(this string path)
        {
            return path == null ? null : path.Replace('\\', '/');
        }

        /// <summary>
        /// A project folder as an include path of the build folder: "config" gives "../config"; a rooted
        /// path or one that starts with a macro stays as it is.
        /// </summary>
        public static string ResolveIncludePath(this string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath) || Path.IsPathRooted(relativePath) || relativePath.StartsWith("$(") || relativePath.StartsWith("%24("))
            {
                return relativePath.ReplaceWithAltDirectorySeparator();
            }
            return ("../" + relativePath).ReplaceWithAltDirectorySeparator();
        }

        /// <summary>
        /// Whether the list holds the folder, whatever the separators, a trailing separator, "./"
        /// parts or the case.
        /// </summary>
        public static bool DirectoryPathInList(this string path, IEnumerable<string> paths)
        {
            if (path == null || paths == null)
            {
                return false;
            }
            var wanted = NormalizeFolder(path);
            return paths.Any(p => p != null && string.Equals(NormalizeFolder(p), wanted, StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsDirectoryEmpty(string folderPath)
        {
            return !Directory.EnumerateFileSystemEntries(folderPath).Any();
        }

        /// <summary>
        /// A config file's place in the project: the project's config folder and the file's name.
        /// </summary>
        public static string GetRelativeConfigFilePath(string fileName)
        {
            return Path.Combine(DteProjectUtils.ProjectConfigFolderName, Path.GetFileName(fileName.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar)));
        }

        /// <summary>
        /// The text of a resource embedded in the assembly of T.
        /// </summary>
        public static string GetEmbeddedResource<T>(string resourceName)
        {
            using (var stream = typeof(T).Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("Embedded resource not found", resourceName);
                }
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Replaces every key of the dictionary by its value.
        /// </summary>
        public static string Replace(this string text, IDictionary<string, string> replacements)
        {
            foreach (var pair in replacements)
            {
                text = text.Replace(pair.Key, pair.Value ?? string.Empty);
            }
            return text;
        }

        private static string NormalizeFolder(string path)
        {
            var parts = path.Trim().Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Where(p => p != ".");
            var normalized = string.Join("/", parts);
            return path.Trim().StartsWith("/") || path.Trim().StartsWith("\\") ? "/" + normalized : normalized;
        }
    }

    /// <summary>
    /// The folder of the project in which imported pack files are kept.
    /// </summary>
    public static class Global
    {
        public const string AcmeFolderName = ".acme";
    }

    /// <summary>
    /// Project properties that keep the imported pack's description files.
    /// </summary>
    public static class ProjectPropertyNames
    {
        public const string GpdscFilePathElementName = "GpdscFilePath";
        public const string AtStartFilePathElementName = "AtStartFilePath";
    }
}
