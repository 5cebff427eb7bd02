namespace Toolchain.XC8ToolchainProvider.XC8Common.GCCProject
{
    using ObvaFen.Extensibility.Toolchain;

    /// <summary>
    /// Represents a class representing avrGcc settings in GCC toolchain.
    /// </summary>
    public class GCCProjectToolchainOptions : ProjectToolchainOptions
    {
        #region Public APIs

        /// <summary>
        /// Returns an string representing all avrgcc settings
        /// </summary>
        override public string ToString()
        {
          // Always empty, so these options contribute no text when formatted.
          return string.Empty;
        }

        #endregion Public APIs

    }
}
