/*
 * Holds the two ARM GCC toolchain identifiers, for C and C++, and exposes them as the supported
 * set.
 */
using System.Collections.Generic;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper
{
    #region Class ToolchainNames

     internal static class ToolchainNames
     {
        internal const string ArmGccC = "com.Teltarex.ARMGCC.C";
        internal const string ArmGccCpp = "com.Teltarex.ARMGCC.CPP";

        internal static IEnumerable<string> SupportedToolchainNames
        {
            get
            {
                // A new list is built on each get, C first, so changes to a returned list never
                // affect later calls.
                List<string> toolchainNames = new List<string>
                      {
                          ArmGccC,
                          ArmGccCpp
                      };
                return toolchainNames;
            }
        }
    }
    #endregion Class ToolchainNames
}
