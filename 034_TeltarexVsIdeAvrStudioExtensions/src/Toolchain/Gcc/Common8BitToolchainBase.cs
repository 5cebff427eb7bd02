/*
 * Shared base for the 8-bit AVR GCC toolchains. It measures a built output's memory usage through
 * AVR8OutputFileSize, using the tool directory and the size-tool resource. It fixes the compiler
 * path segment at "avr" and looks up device support by the subclass's Info name and platform.
 */
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain.Gcc
{
    using global::ObvaFen.Extensibility.Toolchain;
    using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
    using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc;
    using System.Diagnostics.CodeAnalysis;

    public abstract class Common8BitToolchainBase : ToolchainBase
    {
        public override Dictionary<string, System.UInt64> GetMemoryUsage(string outputFile)
        {
            return AVR8OutputFileSize.GetMemoryUsage(outputFile, PackageInfo.BasePath, Resources.Size8bitExecutable);
        }

        internal override string CompilerEquivalentPath
        {
            get { return "avr"; }
        }

        public override IDeviceSupportInformation GetDeviceSupportInformationProvider()
        {
            return new Gcc8DeviceSupportInformation(this.Info.Name, PackageInfo.BasePath, this.Info.Platform);
        }
    }
}
