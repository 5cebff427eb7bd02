/*
 * Declares an empty internal class whose parameterless constructor does nothing, so it holds no
 * state or behaviour.
 */
using ObvaFen.Services;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Internal;
using ObvaFen.Extensibility.Capabilities;
using System.Windows.Forms;

namespace Teltarex.VsIde.AvrStudio.ToolchainProvider.Flavours
{
    internal class AddPackageDialog
    {
        public AddPackageDialog()
        {
            
        }
    }
}
