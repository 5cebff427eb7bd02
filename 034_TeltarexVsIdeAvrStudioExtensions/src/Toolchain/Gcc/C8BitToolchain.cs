/*
 * Describes the 8-bit AVR GCC toolchain for C projects to the host IDE. It covers the toolchain's
 * identity and version, the tools for compiling, assembling, linking and archiving, the file
 * extensions each tool takes and produces, and the providers for build information and the options
 * UI. Every tool description and the Info record are rebuilt on each property read, from paths
 * resolved through GetToolFullPath or PackageInfo.BasePath. CreateProjectToolchainOptions turns a
 * project's stored settings string into an options object for one device, and
 * C8BitUpdateToolchainFlags builds a fresh instance of this class to do exactly that.
 */
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain.Gcc
{
    /// <summary>
    /// Exported through MEF under ICCompilerToolchain, so a composition container can discover this
    /// class without a direct reference to it.
    /// </summary>
    [Export(typeof(ICCompilerToolchain))]
    public class C8BitToolchain : Common8BitToolchainBase, ICCompilerToolchain
    {
        /// <summary>
        /// When true, CreateProjectToolchainOptions returns null on failure instead of rethrowing.
        /// It defaults to false and, being internal, can only be set from this assembly.
        /// </summary>
        internal bool swallowExceptions = false;
        public override ToolchainInfo Info
        {
            get
            {
                // The id matches the ToolchainName of C8BitUpdateToolchainFlags. GetVersion runs
                // again on every read, including the Info.Language lookup inside
                // CreateProjectToolchainOptions.
                return
                   new ToolchainInfo("com.Teltarex.AVRGCC8.C",
                        GetVersion(GetToolFullPath("avr-gcc.exe")), 
                        Platforms.AVR8,
                        Language.C,
                         "Teltarex AVR 8-bit (C language)", "GCC");
            }
        }

        /// <summary>
        /// avr-gcc also drives linking: it takes .o objects and yields an .elf image.
        /// </summary>
        public LinkerToolInformation Linker
        {
            get
            {
                return
                   ToolchainComponentFactory.CreateLinkerInformation(
                   GetToolFullPath("avr-gcc.exe"),
                  new List<string>() { ".o" }, ".elf", "AVR/GNU Linker", string.Empty);
            }
        }

        public PreprocessingAssemblerToolInformation PreprocessingAssembler { get { return null; } }

        public ArchiverToolInformation Archiver
        {
            get
            {
                return
                    ToolchainComponentFactory.CreateArchiverInformation(
                    GetToolFullPath("avr-ar.exe"),
                    new List<string>() { ".o" }, ".a", "AVR/GNU Archiver", "lib");
            }
        }

        public AssemblerToolInformation Assembler
        {
            get
            {
                // Assembly also goes through the avr-gcc driver, for .s, .S and .sx sources, with
                // an empty output extension.
                return
                    ToolchainComponentFactory.CreateAssemblerInformation(
                    GetToolFullPath("avr-gcc.exe"),
                    new List<string>() { ".s", ".S", ".sx" }, string.Empty, "AVR/GNU Assembler", string.Empty);
            }
        }
        

       

        public ProjectToolchainOptions CreateProjectToolchainOptions(string toolchainSettings, string deviceName)
        {
            try
            {
                AvrGccToolchainOptionsXmlTemplateProvider avrGccToolchainOptionsXmlTemplateProvider =
                    new AvrGccToolchainOptionsXmlTemplateProvider(false, true, Language.C);
                // The deserializer receives the stored settings, the device, the C options
                // template, this toolchain, the device's default include paths and the avr-gcc
                // path under PackageInfo.BasePath.
                return AvrGcc8BitDeserializeToolchainSettingsHelper.GetAsToolchainSettings(toolchainSettings, deviceName, Info.Language, avrGccToolchainOptionsXmlTemplateProvider,
                    this, this.GetDefaultIncludePaths(deviceName), Path.Combine(PackageInfo.BasePath, "avr-gcc.exe"));
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace. Control reaches the null
                // return below only when swallowExceptions is true.
                if (!this.swallowExceptions) throw;
            }
            return null;
        }
        
        public override IToolchainOptionsControlProvider GetToolchainOptionsControlProvider()
        {
            return new ToolchainOptionsControlProvider()
            {
                TemplateProvider = new AvrGccToolchainOptionsXmlTemplateProvider(false, true, Language.C),
                HelpF1Keyword = Resources.HelpF1Keyword
            };
        }

        public CCompilerToolInformation Compiler
        {
            get
            {
                return
                    ToolchainComponentFactory.CreateCCompilerInformation(
                    GetToolFullPath("avr-gcc.exe"),
                    new List<string>() { ".c", ".C" }, ".o", "AVR/GNU C Compiler");
            }
        }

        public override IBuildInformation GetBuildInformationProvider()
        {
            return new AvrGcc8BuildInformation(PackageInfo.BasePath, Language.C);
        }

        public string GetToolVersion(string toolName)
        {
            string basePath = PackageInfo.BasePath;
            string toolVersion = string.Empty;
            // The caller passes the tool name without an extension. For example, "avr-gcc" becomes
            // "avr-gcc.exe" and matches. "avr-gcc.exe", or any other name, matches no case and
            // returns an empty string.
            switch (toolName + ".exe")
            {
                case "avr-gcc.exe":
                    {
                        toolVersion = ToolchainUtilityHelper.GetToolVersionCompleteString(Path.Combine(basePath, "avr-gcc.exe"));
                        break;
                    }

                case "avr-ar.exe":
                    {
                        toolVersion = ToolchainUtilityHelper.GetToolVersionCompleteString(Path.Combine(basePath, "avr-ar.exe"));
                        break;
                    }
            }
            return toolVersion;
        }
    }
}
