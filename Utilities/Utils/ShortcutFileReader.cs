// A shortcut in the install directory may point the backend or the tool files at another folder
// (e.g. a developer build). The target is read from the shortcut's link information.
using System;
using System.IO;
using System.Text;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class ShortcutFileReader
    {
        public static string GetBackendFolder(string shortcutFileName)
        {
            return GetTargetFolder(shortcutFileName);
        }

        public static string GetToolsFolder(string shortcutFileName)
        {
            return GetTargetFolder(shortcutFileName);
        }

        /// <summary>
        /// The shortcut's target when it is an existing folder; otherwise (no shortcut, no local
        /// target) an empty string.
        /// </summary>
        private static string GetTargetFolder(string shortcutFileName)
        {
            try
            {
                var target = ReadLocalTarget(Path.Combine(Installation.GetInstallDirectory(), shortcutFileName));
                return !string.IsNullOrEmpty(target) && Directory.Exists(target) ? target : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The local base path of a shell link file, or null.
        /// </summary>
        internal static string ReadLocalTarget(string linkFile)
        {
            if (!File.Exists(linkFile))
            {
                return null;
            }
            var data = File.ReadAllBytes(linkFile);
            const int headerSize = 0x4C;
            if (data.Length < headerSize || BitConverter.ToInt32(data, 0) != headerSize)
            {
                return null;
            }
            int flags = BitConverter.ToInt32(data, 0x14);
            int pos = headerSize;
            if ((flags & 0x1) != 0)
            {
                // HasLinkTargetIDList: skip the item id list.
                pos += 2 + BitConverter.ToUInt16(data, pos);
            }
            if ((flags & 0x2) == 0)
            {
                // No link information.
                return null;
            }
            int linkInfoFlags = BitConverter.ToInt32(data, pos + 8);
            if ((linkInfoFlags & 0x1) == 0)
            {
                // Not a local volume.
                return null;
            }
            int start = pos + BitConverter.ToInt32(data, pos + 16);
            int end = Array.IndexOf(data, (byte)0, start);
            return Encoding.Default.GetString(data, start, (end < 0 ? data.Length : end) - start);
        }
    }
}
