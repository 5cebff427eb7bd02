/*
 * Picks one GDB tuple from an IGdbPathGetter in a fixed priority. Project settings win when the
 * project override flag is set; otherwise the global override is used if its path isn't blank;
 * otherwise the toolchain location.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.GdbSelection
{
    using System;

    using global::ObvaFen.Extensibility.Toolchain;
    using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration;

    internal class GdbSelecter
    {
        private readonly IGdbPathGetter _gdbPathGetter;
        private readonly bool _considerProjectOverride;

        public GdbSelecter(IGdbPathGetter gdbPathGetter, bool considerProjectGdbPath)
        {
            if (gdbPathGetter == null)
            {
                throw new ArgumentNullException("gdbPathGetter");
            }

            this._gdbPathGetter = gdbPathGetter;
            this._considerProjectOverride = considerProjectGdbPath;
        }

        public Tuple<string, string, string, string> GetGdbPath()
        {
            if (this._considerProjectOverride)
            {
                // The project tuple is returned as is, even with an empty path, and the other
                // sources are not consulted.
                return this._gdbPathGetter.GetGdbPathFromProject();
            }
            else
            {

                Tuple<string, string, string, string> gdbExecutable =
                    this._gdbPathGetter.GetGdbPathFromGlobalOverride();

                // An empty or whitespace Item1, such as in the all-empty tuple, means there is no
                // global override.
                if (!string.IsNullOrWhiteSpace(gdbExecutable.Item1))
                {
                    return gdbExecutable;
                }

                return this._gdbPathGetter.GetGdbPathFromToolChain();
            }
        }
    }
}
