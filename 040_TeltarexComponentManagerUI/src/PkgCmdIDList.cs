/*
 * Holds two unsigned command identifier constants, 0x100 and 0x101.
 */
namespace Teltarex.ComponentManagerUI
{
    static class PkgCmdIDList
    {
        public const uint cmdidViewComponentManager = 0x100;
        public const uint cmdidComponentManager     = 0x101;
    }
}
