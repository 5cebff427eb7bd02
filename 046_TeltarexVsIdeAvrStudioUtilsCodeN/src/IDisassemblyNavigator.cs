/*
 * Contract for showing the disassembly view at a target address.
 */
namespace Teltarex.VsIde.AvrStudio.Utils.CodeNavigation
{
    public interface IDisassemblyNavigator
    {
        void Navigate(ulong address);
    }
}
