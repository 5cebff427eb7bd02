/*
 * Four dollar-delimited placeholder tokens for default debug and release toolchain flags, one pair
 * for C and one for C++.
 */
namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper
{
    public static class AvrGccDefaultToolchainFlags
    {
        public const string CDebugFlags = "$Cdebugtoolchainflags$";
        public const string CReleaseFlags = "$Creleasetoolchainflags$";
        public const string CppDebugFlags = "$Cppdebugtoolchainflags$";
        public const string CppReleaseFlags = "$Cppreleasetoolchainflags$";
    }
}
