/*
 * Declares an internal class that has no members and no behavior.
 */
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.NavigationView
{
    class IAvrNavigationView
    {
    }
}
