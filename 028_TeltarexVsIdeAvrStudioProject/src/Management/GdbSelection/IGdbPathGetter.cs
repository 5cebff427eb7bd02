/*
 * Three GDB path sources, each returning a four-string tuple, which GdbSelecter queries in
 * priority order.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.GdbSelection
{
    using System;
    public interface IGdbPathGetter
    {
        Tuple<string, string, string, string> GetGdbPathFromGlobalOverride();
        Tuple<string, string, string, string> GetGdbPathFromToolChain();
        Tuple<string, string, string, string> GetGdbPathFromProject();
    }
}
