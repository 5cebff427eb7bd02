using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ObvaFen.Extensibility.Toolchain
{
    /// <summary>
    /// Represents Linker specific options. Use property pages to allow users to
    /// modify these using user interface.
    /// </summary>
    [ComVisible(true)]
    public class LinkerOptions : OptionsBase
    {
        /// <summary>
        /// The implicit base() call runs OptionsBase's constructor first. Both lists then start
        /// empty, so neither is null on a fresh instance.
        /// </summary>
        public LinkerOptions()
        {
            this.Libraries = new List<string>();
            this.LibrarySearchPaths = new List<string>();
        }

        /// <summary>
        /// Include libraries passed on to the linker.
        /// </summary>
        public IList<string> Libraries
        {
            get;
            set;
        }

        /// <summary>
        /// Library paths passed on to the linker.
        /// </summary>
        public IList<string> LibrarySearchPaths
        {
            get;
            set;
        }
    }
}
