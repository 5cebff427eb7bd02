// The content hash of a component's files, kept in the project to tell which files the user changed.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public interface IFileContentHashCalculator
    {
        string GetFileContentHash(string filePath);

        HashAlgorithm GetAlgorithm();
    }

    public class FileContentHashCalculator : IFileContentHashCalculator
    {
        public static IFileContentHashCalculator GetHasher()
        {
            return new FileContentHashCalculator();
        }

        /// <summary>
        /// MD5, whose 16 bytes also make a Guid.
        /// </summary>
        public HashAlgorithm GetAlgorithm()
        {
            return MD5.Create();
        }

        /// <summary>
        /// The hash of the file's bytes as lower-case hex; a file that cannot be read gives an empty string.
        /// </summary>
        public string GetFileContentHash(string filePath)
        {
            try
            {
                using (var algorithm = GetAlgorithm())
                using (var stream = File.OpenRead(filePath))
                {
                    var sb = new StringBuilder();
                    foreach (var b in algorithm.ComputeHash(stream))
                    {
                        sb.Append(b.ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
