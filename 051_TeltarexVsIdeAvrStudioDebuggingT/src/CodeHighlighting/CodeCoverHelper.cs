/*
 * Finds which file an editor buffer shows and keeps the MD5 hash of each traced file's text, so a
 * later hash of the current text can be compared with it. The single shared instance holds the
 * stored hashes, and GetOriFileContentHash gives an empty array until UpdateMd5Hash has run for
 * that file.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.VisualStudio.Text;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.CodeHighlighting
{
    internal static class CodeCoverHelper
    {
        /// <summary>
        /// The file behind an editor buffer, or null.
        /// </summary>
        public static string GetTextDocumentPath(ITextBuffer textBuffer)
        {
            ITextDocument document;
            // A buffer without a text document property gives null.
            return textBuffer.Properties.TryGetProperty(typeof(ITextDocument), out document) ? document.FilePath : null;
        }
    }

    /// <summary>
    /// The content hash of each source file as it was when traced, to tell an edited file.
    /// </summary>
    internal class CodeCoveredFileState
    {
        public static readonly CodeCoveredFileState Instance = new CodeCoveredFileState();

        private readonly Dictionary<string, byte[]> _hashes = new Dictionary<string, byte[]>();

        public void UpdateMd5Hash(string fileName)
        {
            // A null or missing file name is ignored, and any hash stored earlier for it is kept.
            if (fileName != null && File.Exists(fileName))
                _hashes[fileName] = GetFileContentHash(File.ReadAllText(fileName));
        }

        public byte[] GetOriFileContentHash(string fileName)
        {
            byte[] hash;
            // An empty array, not null, stands for a file without a stored hash.
            return fileName != null && _hashes.TryGetValue(fileName, out hash) ? hash : new byte[0];
        }

        public byte[] GetFileContentHash(string fileContent)
        {
            using (var md5 = MD5.Create())
                return md5.ComputeHash(Encoding.UTF8.GetBytes(fileContent));
        }
    }
}
