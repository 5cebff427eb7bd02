// Stand-in for the managed project framework (outside code, not served by any registry):
// item ids, icons, paths and the framework's helper functions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    /// <summary>Objects by item id; a removed object leaves its slot free.</summary>
    public class NodeIdMap
    {
        private readonly List<object> items = new List<object>();

        public int Count
        {
            get { return items.Count; }
        }

        public object this[uint itemId]
        {
            get
            {
                int index = (int)itemId - 1;
                return index >= 0 && index < items.Count ? items[index] : null;
            }
        }

        public uint Add(object item)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] == null)
                {
                    items[i] = item;
                    return (uint)(i + 1);
                }
            }
            items.Add(item);
            return (uint)items.Count;
        }

        public void Remove(object item)
        {
            int index = items.IndexOf(item);
            if (index >= 0)
            {
                items[index] = null;
            }
        }

        public void SetAt(uint itemId, object item)
        {
            items[(int)itemId - 1] = item;
        }
    }

    /// <summary>The icons of the tree; without the shell's image list there are no handles.</summary>
    public class NodeIcons
    {
        public object GetIconHandle(int iconIndex)
        {
            return IntPtr.Zero;
        }
    }

    /// <summary>A path or address, absolute or relative to the project.</summary>
    public class UrlPath
    {
        private readonly Uri uri;
        private readonly string path;

        public UrlPath(string path)
        {
            this.path = path;
            Uri.TryCreate(path, UriKind.Absolute, out uri);
        }

        public Uri Uri
        {
            get { return uri; }
        }

        public string AbsoluteUrl
        {
            get { return uri == null ? path : uri.LocalPath; }
        }

        /// <summary>The path of the target relative to this one (this one being a folder when it ends in a separator).</summary>
        public string MakeRelative(UrlPath url)
        {
            string basePath = AbsoluteUrl;
            string target = url.AbsoluteUrl;
            if (string.IsNullOrEmpty(basePath) || string.IsNullOrEmpty(target))
            {
                return target;
            }
            string baseDir = basePath.EndsWith("\\", StringComparison.Ordinal) || basePath.EndsWith("/", StringComparison.Ordinal)
                ? basePath
                : Path.GetDirectoryName(basePath) + Path.DirectorySeparatorChar;
            Uri from = new Uri(Path.GetFullPath(baseDir));
            Uri to = new Uri(Path.GetFullPath(target));
            if (!string.Equals(from.Scheme, to.Scheme, StringComparison.OrdinalIgnoreCase))
            {
                return target;
            }
            string relative = Uri.UnescapeDataString(from.MakeRelativeUri(to).ToString());
            return relative.Replace('/', '\\');
        }
    }

    public static class PathExtension
    {
        /// <summary>A path of the project file (written with backslashes) as the file system spells it.</summary>
        internal static string ToFileSystemPath(this string path)
        {
            return path == null ? null : path.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>A rooted path is made relative to the base; any other path is returned as it is.</summary>
        public static string MakeRelativeIfRooted(this string path, UrlPath baseUrl)
        {
            if (string.IsNullOrEmpty(path) || !Path.IsPathRooted(path))
            {
                return path;
            }
            return baseUrl.MakeRelative(new UrlPath(path));
        }

        /// <summary>The path relative to the base path (a folder when it ends in a separator).</summary>
        public static string MakeRelative(this string basePath, string path)
        {
            return new UrlPath(basePath).MakeRelative(new UrlPath(path));
        }
    }

    /// <summary>Values of project-file properties and metadata.</summary>
    public static class ProjectFileValue
    {
        public const string C = "C";
        public const string CPP = "CPP";
    }

    public static class ProjectFileAttributeValue
    {
        public const string Code = "Code";
    }

    /// <summary>A token of a template and the text that replaces it.</summary>
    public class ReplacePairToken
    {
        public ReplacePairToken(string token, string replacement)
        {
            Token = token;
            Replacement = replacement;
        }

        public string Token { get; private set; }

        public string Replacement { get; private set; }
    }

    /// <summary>Replaces the tokens of template files.</summary>
    public class TokenProcessor
    {
        private readonly List<ReplacePairToken> tokens = new List<ReplacePairToken>();

        /// <summary>Writes the template source to the target with the tokens replaced.</summary>
        public void UntokenFile(string source, string destination)
        {
            string buffer = File.ReadAllText(source);
            foreach (ReplacePairToken token in tokens)
            {
                ReplaceTokens(ref buffer, token);
            }
            File.WriteAllText(destination, buffer);
        }

        /// <summary>Forgets the tokens, for the next template.</summary>
        public void Reset()
        {
            tokens.Clear();
        }

        public void ReplaceTokens(ref string buffer, ReplacePairToken token)
        {
            if (buffer == null || token == null || string.IsNullOrEmpty(token.Token))
            {
                return;
            }
            buffer = buffer.Replace(token.Token, token.Replacement ?? string.Empty);
        }
    }

    public static class Utilities
    {
        /// <summary>True while an automation (macro or add-in) call is running in the shell.</summary>
        public static bool IsInAutomationFunction(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }
            IVsExtensibility3 extensibility = serviceProvider.GetService(typeof(EnvDTE.IVsExtensibility)) as IVsExtensibility3;
            if (extensibility == null)
            {
                return false;
            }
            int inAutomation;
            ErrorHandler.ThrowOnFailure(extensibility.IsInAutomationFunction(out inAutomation));
            return inAutomation != 0;
        }

        /// <summary>For a file name that does not exist, the project file of the same name (name.kind.ext -> name.ext), if one exists.</summary>
        public static string GetValidProjectFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                return fileName;
            }
            string directory = Path.GetDirectoryName(fileName) ?? string.Empty;
            string name = Path.GetFileNameWithoutExtension(fileName);
            string extension = Path.GetExtension(name);
            if (!string.IsNullOrEmpty(extension))
            {
                string candidate = Path.Combine(directory, Path.GetFileNameWithoutExtension(name) + extension);
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            return fileName;
        }

        public static bool IsSameComObject(object obj1, object obj2)
        {
            if (obj1 == null || obj2 == null)
            {
                return obj1 == obj2;
            }
            if (!Marshal.IsComObject(obj1) || !Marshal.IsComObject(obj2))
            {
                return ReferenceEquals(obj1, obj2);
            }
            IntPtr unknown1 = Marshal.GetIUnknownForObject(obj1);
            IntPtr unknown2 = Marshal.GetIUnknownForObject(obj2);
            try
            {
                return unknown1 == unknown2;
            }
            finally
            {
                Marshal.Release(unknown1);
                Marshal.Release(unknown2);
            }
        }

        public static bool ContainsInvalidFileNameChars(string name)
        {
            return string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0;
        }
    }
}
