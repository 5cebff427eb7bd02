/*
 * Checks that the hasher gives the same hex string for "abc" every time, a different string once
 * the content changes, and an empty string once the file is gone.
 */
using System.IO;
using Teltarex.VsIde.AvrStudio.Utils;
using Xunit;

namespace Tests.Utilities
{
    public class FileContentHashCalculatorTests
    {
        [Fact]
        public void HashFollowsTheContentAndAMissingFileGivesNone()
        {
            var hasher = FileContentHashCalculator.GetHasher();
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "abc");
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", hasher.GetFileContentHash(path));

                File.WriteAllText(path, "abd");
                Assert.NotEqual("900150983cd24fb0d6963f7d28e17f72", hasher.GetFileContentHash(path));
            }
            finally
            {
                File.Delete(path);
            }
            // The file was deleted in finally, so the hasher gives an empty string and does not
            // throw.
            Assert.Equal(string.Empty, hasher.GetFileContentHash(path));
        }
    }
}
