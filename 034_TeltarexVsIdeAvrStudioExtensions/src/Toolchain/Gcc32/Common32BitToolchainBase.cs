/*
 * Holds the parts shared by the 32-bit AVR C and C++ toolchains. Memory usage, build information
 * and device support are each resolved against PackageInfo.BasePath. CompilerEquivalentPath
 * supplies "avr32", which Cpp32BitToolchain uses to find its C++ headers.
 */
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32;
using System.Collections.Generic;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain.Gcc32
{
    public abstract class Common32BitToolchainBase : ToolchainBase
    {
        public override Dictionary<string, ulong> GetMemoryUsage(string outputFile)
        {
            // Reads sizes from the output file using the 32-bit size executable named in
            // Resources.
            return OutputFileSize.GetMemoryUsage(outputFile, PackageInfo.BasePath, Resources.Size32bitExecutable);
        }

        public override IBuildInformation GetBuildInformationProvider()
        {
            return new AvrGcc32BuildInformation(PackageInfo.BasePath);
        }

        internal override string CompilerEquivalentPath
        {
            get
            {
                return "avr32";
            }
        }

        public override IDeviceSupportInformation GetDeviceSupportInformationProvider()
        {
            // Keyed by the concrete subclass's Info name and platform, so the C and C++ toolchains
            // each report under their own name.
            return new Gcc32DeviceSupportInformation(this.Info.Name, PackageInfo.BasePath, Info.Platform);
        }
    }
}
