/*
 * Holds a single compile-time constant, the project type string AVRGCC, inside a Properties
 * region, for shared use across the extension.
 */
using System.ComponentModel.Composition;
using ObvaFen.Services;
using ObvaFen.Extensibility.Toolchain;

using Microsoft.Win32;
using ObvaFen.Extensibility.Tuples;
using ObvaFen.Library.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper
{ 
    public static class AvrGccConstants
    {
        #region Properties
        public const string ProjectType = "AVRGCC"; 
        #endregion
    }
}
