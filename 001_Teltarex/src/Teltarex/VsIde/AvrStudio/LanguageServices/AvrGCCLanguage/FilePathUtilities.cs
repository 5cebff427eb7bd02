/*
 * Gets the file name behind a text buffer through IPersistFileFormat.GetCurFile. It returns an
 * empty string when the buffer does not implement that interface or reports no name.
 */
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// The file behind a text buffer.
    /// </summary>
    internal static class FilePathUtilities
    {
        public static string GetFilePath(IVsTextLines buffer)
        {
            var persist = buffer as IPersistFileFormat;
            string path = null;
            uint format;
            if (persist != null)
            {
                persist.GetCurFile(out path, out format);
            }
            return path ?? string.Empty;
        }
    }
}
