namespace ObvaFen.Extensibility.Toolchain
{
    using System.Collections.Generic;

    /// <summary>
    /// Provides the names of all supported platforms.
    /// </summary>
    public static class PlatformsList
    {
        public static IEnumerable<string> GetPlatforms()
        {
            // The names come from ToString, so renaming a member changes them. NONE is left out,
            // and each call builds a new list.
            return new List<string>() { Platforms.AVR8.ToString(), Platforms.AVR32.ToString(), Platforms.ARM.ToString() };
        }
    }
}
