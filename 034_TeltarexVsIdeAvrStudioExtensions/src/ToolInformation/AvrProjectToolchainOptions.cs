namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolInformation
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using global::ObvaFen.Extensibility.Toolchain;

    /// <summary>
    /// Base implementation of <see cref="ProjectToolchainOptions"/> for the AVR GCC
    /// toolchains.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public abstract class AvrProjectToolchainOptions : ProjectToolchainOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AvrProjectToolchainOptions"/> class.
        /// </summary>
        /// <param name="replacements">Raw data found in .cproj with $(TheValueIsSoAndSo) substitutions.</param>
        protected AvrProjectToolchainOptions(IDictionary<string, string> replacements)
        {
            // The dictionary is kept as passed, not copied. Later changes by the caller are seen
            // by these options and by the XML built from them.
            Replacements = replacements;
        }
    }
}
