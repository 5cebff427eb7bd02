using System;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
    /// <summary>
    /// Converter which converts part names from AVR Studio 4 format to AVR Studio 5 format
    /// </summary>
    public static class PartNameConverter
    {
        /// <summary>
        /// Converts the part string from AS4 to AS5
        /// </summary>
        /// <param name="currentPart">AS4 part string</param>
        /// <returns>AVR Studio 5 string</returns>
        public static string Convert(string currentPart)
        {
            // Null or empty input gives an empty string rather than an exception.
            if (String.IsNullOrEmpty(currentPart))
                return String.Empty;
            // Keeps the text before the first dot, so "abc.def" becomes "abc"; a name with no dot
            // comes back unchanged.
            return currentPart.Split(new[]{'.'}).First();
        }
    }
}
