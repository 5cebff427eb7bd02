/*
 * Maps a file name to a MIME type. The .vsix extension is answered from a constant, and other
 * extensions are looked up under HKEY_CLASSES_ROOT in the Windows registry. Anything without a
 * registered Content Type value falls back to Unknown.
 */
using Microsoft.Win32;
using System.IO;

namespace Eldalor.DevStore
{
    public static class ContentTypes
    {
        public const string Json = "text/json";
        public const string Bson = "application/bson";
        public const string Vsix = "application/vsix";
        public const string Unknown = "application/unknown";

        public static string GetMimeType(string fileName)
        {
            var info = new FileInfo(fileName);
            // The extension is lower-cased first, so "pkg.VSIX" returns Vsix before the registry
            // is read.
            if (info.Extension.ToLower() == ".vsix")
                return Vsix;

            using (var key = Registry.ClassesRoot.OpenSubKey(info.Extension.ToLower()))
            {
                if (key != null)
                {
                    var contentType = key.GetValue("Content Type");
                    if (contentType != null)
                        return contentType.ToString();
                }

                return Unknown;
            }
        }
    }
}
