using System.Runtime.InteropServices;

namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// Represents Archiver (Librarian) specific options. Use property pages to allow users to
    /// modify these using user interface.
    /// </summary>
    [ComVisible(true)]
    public class ArchiverOptions : OptionsBase
    {
        /// <summary>
        /// Adds nothing of its own. Archiver settings live in OptionsBase, in OtherProperties and
        /// MiscellaneousSettings.
        /// </summary>
        public ArchiverOptions()
            : base()
        {

        }
    }
}
