using System.Collections.Generic;
using System.IO;
using ObvaFen.Extensibility.Toolchain;
using Toolchain.XC8ToolchainProvider.NavigationView;
using Toolchain.XC8ToolchainProvider.Toolchain.MemoryStats;
using XC8ToolchainOptions.C;
using XC8ToolchainOptions.C.ToolchainOptionsUtility;
using Toolchain.XC8ToolchainProvider.XC8Common;

namespace Toolchain.XC8ToolchainProvider.CLanguage
{
    /// <summary>
    /// Toolchain bound to one compiler package; every tool path and provider is derived from that
    /// package, so Setup changes all of them at once.
    /// </summary>
    public class XC8CompilerToolchain : ICCompilerToolchain
    {
        protected ToolchainPackage package;

        /// <summary>
        /// Creates an instance of XC8CompilerToolChain
        /// </summary>
        /// <param name="package"></param>
        public XC8CompilerToolchain(ToolchainPackage package)
        {
            this.package = package;
        }

        /// <summary>
        /// Gets the C compiler tool information
        /// </summary>
        public CCompilerToolInformation Compiler
        {
            get
            {
                // A new paths provider is created on each access, so the result follows any
                // package change made by Setup.
                return getPathsProvider().CCompilerToolInformation;
            }
        }

        /// <summary>
        /// Gets the storage linker tool information
        /// </summary>
        public LinkerToolInformation Linker
        {
            get
            {
                return getPathsProvider().LinkerToolInformation;
            }
        }

        /// <summary>
        /// Gets the assembler tool information
        /// </summary>
        public AssemblerToolInformation Assembler
        {
            get
            {
                return getPathsProvider().AssemblerToolInformation;
            }
        }

        /// <summary>
        /// Gets the preprocessing assembler tool information
        /// </summary>
        public PreprocessingAssemblerToolInformation PreprocessingAssembler
        {
            get
            {
                // Always null: no separate preprocessing assembler is offered; the assembler entry
                // uses the same compiler driver.
                return null;
            }
        }

        /// <summary>
        /// Gets the archiver information(librarian)
        /// </summary>
        public ArchiverToolInformation Archiver
        {
            get
            {
                return getPathsProvider().ArchiverToolInformation;
            }
        }


        /// <summary>
        /// This function returns the device specific default inlcude paths
        /// </summary>
        /// <returns></returns>
        internal virtual IList<string> GetDefaultIncludePaths(string deviceName)
        {
            // Throws if the toolchain was created with a null package; GetToolFullPath has a null
            // check, but this method does not.
            string packagePath = package.BasePath;

            return new XC8DefaultIncludePathProvider().GetDefaultIncludePaths(deviceName, packagePath);
        }


        /// <summary>
        /// Creates an instace of ProjectToolchainOptions
        /// </summary>
        /// <returns></returns>
        public ProjectToolchainOptions CreateProjectToolchainOptions(string toolchainSettings, string deviceName)
        {
            XC8ToolchainOptionsDeSerializer deSerializer = new XC8ToolchainOptionsDeSerializer();

            var includePaths = this.GetDefaultIncludePaths(deviceName);

            var templateProvider = new XC8CompilerToolchainOptionsXmlTemplateProvider();

            // Default include paths are resolved for the device before deserializing, and passed
            // in with the template and this toolchain.
            return deSerializer.GetAsToolchainSettings(toolchainSettings, deviceName, templateProvider, this, includePaths);
        }


        /// <summary>
        /// Gets the Tool chain options control provider
        /// </summary>
        public IToolchainOptionsControlProvider GetToolchainOptionsControlProvider()
        {
            // The F1 help keyword is read from resources, so a missing resource entry gives a null
            // keyword.
            return new ObvaFen.Library.Toolchain.ToolchainOptionsControlProvider
                {
                    TemplateProvider = new XC8CompilerToolchainOptionsXmlTemplateProvider(),
                    HelpF1Keyword = Resources.HelpF1Keyword
                };
        }

        /// <summary>
        /// Gets Navigation View Information Provider
        /// </summary>
        /// <param name="outputDirectory"></param>
        /// <param name="outputType"></param>
        /// <param name="outputFile"></param>
        /// <returns></returns>
        public INavigationViewInformation GetNavigationViewInformationProvider(string outputDirectory, string outputType, string outputFile)
        {
            return new XC8NavigationView
                {
                    OutputDirectory = outputDirectory,
                    OutputFile = outputFile,
                    OutputType = outputType
                };
        }


        /// <summary>
        /// Gets IBuildInformation Provider 
        /// </summary>
        /// <returns></returns>
        public IBuildInformation GetBuildInformationProvider()
        {
            // Providers receive the package as it is at call time; a later Setup does not update
            // providers already handed out.
            return new XC8LanguageBuildInformation(this.package);
        }


        /// <summary>
        /// Gets IDevicesupportInformation Provider
        /// </summary>
        /// <returns></returns>
        public IDeviceSupportInformation GetDeviceSupportInformationProvider()
        {
            return new XC8LanguageDeviceSupportInformation(this.package);
        }

        /// <summary>
        /// Returns the data memory usage if available from the memory file(memoryfile.xml) in the output folder
        /// </summary>
        /// <returns>Returns a dictionary . Key is  the memory and the stats Flash or RAM. If not a empty dictionary.
        /// </returns>
        public Dictionary<string, ulong> GetMemoryUsage(string outputFile)
        {
            var dataMemoryStat = new DataMemoryStats();

            // Returns an empty dictionary when the memory file is missing or unreadable, instead
            // of throwing.
            return dataMemoryStat.GetDataMemoryUsage(outputFile);
        }        


        /// <summary>
        /// Changes the current assoicated package
        /// </summary>
        /// <param name="package"></param>
        public void Setup(ToolchainPackage package)
        {
            this.package = package;
        }

        /// <summary>
        /// returns the toolchain info
        /// </summary>
        public ToolchainInfo Info
        {
            get
            {
                // The version is computed from the current package on each access.
                return new ToolchainInfo("com.norvador.xc8", this.Version, Platforms.AVR8, Language.C,
                    "Norvador XC8 AVR 8-bit (C language)", "XC");
            }
        }

        /// <summary>
        /// Gets the version of the toolchain associated with the current tool chain package
        /// </summary>
        public System.Version Version
        {
            get
            {
               return new XC8VersionProvider(package).getXC8ToolchainVersion();
            }
        }


        /// <summary>
        /// Gets the path for the given tool
        /// </summary>
        /// <param name="toolName"></param>
        /// <returns></returns>
        public string GetToolFullPath(string toolName)
        {
            if (package == null)
            {
                // Returns an empty string instead of throwing, so tool information still builds
                // when there is no package.
                return string.Empty;
            }
                
            // The tool is expected directly under the package base path; for example a base path
            // of C:\xc8\bin gives C:\xc8\bin\xc8-cc.exe.
            return Path.Combine(package.BasePath, toolName);
        }

        private XC8PathsProvider getPathsProvider()
        {
            return new XC8PathsProvider(this);
        }
    }
}
