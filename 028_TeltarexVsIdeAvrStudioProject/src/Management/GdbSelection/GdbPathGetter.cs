/*
 * Resolves a GDB executable location from three sources and returns each as a four-string tuple
 * whose second item is custom-path flag text. The global override comes from the backend service's
 * GDB settings, keyed by platform name. The toolchain source joins the installed flavour package's
 * base path with a per-platform executable name. The project source hands back the tuple given to
 * the constructor. The protected virtual helpers hold all service and file-system access, so a
 * derived class can replace them.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.GdbSelection
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Services;
    using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration;
    using Teltarex.VsIde.AvrStudio.Services.BackendService;

    internal class GdbPathGetter : IGdbPathGetter
    {
        public const string Avr32GdbExecutable = "avr32-gdb.exe";

        public const string Avr8GdbExecutable = "avr-gdb.exe";

        public const string ArmGdbExecutable = "arm-none-eabi-gdb.exe";

        private readonly string _toolchainName;
        private readonly string _flavourName;
        protected readonly Platforms _platform;
        protected readonly Tuple<string, string, string, string> _projectGdbPath;

        public GdbPathGetter(string toolchainName, string flavourName, Platforms platform, Tuple<string, string, string, string> projectGdbPath)
        {
            this._toolchainName = toolchainName;
            this._flavourName = flavourName;
            this._platform = platform;
            this._projectGdbPath = projectGdbPath;
        }

        /// <summary>
        /// Looks up the entry under the platform enum's name, e.g. "ARM", and returns it only when
        /// its Item2 parses as true. A missing key, "False" or unparsable text all yield the
        /// all-empty tuple, which GdbSelecter treats as no override.
        /// </summary>
        public Tuple<string, string, string, string> GetGdbPathFromGlobalOverride()
        {
            Dictionary<string, Tuple<string, string, string, string>> customPathData = this.GetCustomPathDataFromBackEndService();
            string platform = this._platform.ToString();
            Tuple<string, string, string, string> defaultPath = new Tuple<string, string, string, string>("", "", "", "");

            if (customPathData.ContainsKey(platform))
            {
                bool isCustomGdb;
                bool.TryParse(customPathData[platform].Item2, out isCustomGdb);
                if (isCustomGdb)
                {
                    return customPathData[platform];
                }
            }

            return defaultPath;
        }

        public Tuple<string, string, string, string> GetGdbPathFromToolChain()
        {
            // Exceptions thrown here (no base path, unsupported platform, or from the package
            // lookup) escape this method; GdbPathResolver catches them.
            string toolChainFlavourBasePath = this.GetToolchainFlavourBasePath();
            if (string.IsNullOrEmpty(toolChainFlavourBasePath))
            {
                throw new InvalidOperationException("Toolchain basepath is not configured");
            }

            string gdbPath;
            switch (this._platform)
            {
                case Platforms.AVR8:
                    gdbPath = Path.Combine(toolChainFlavourBasePath, Avr8GdbExecutable);
                    break;
                case Platforms.AVR32:
                    gdbPath = Path.Combine(toolChainFlavourBasePath, Avr32GdbExecutable);
                    break;
                case Platforms.ARM:
                    gdbPath = Path.Combine(toolChainFlavourBasePath, ArmGdbExecutable);
                    break;
                default:
                    throw new InvalidOperationException("Platforms not supported");
            }

            // A computed path that is not found on disk gives an empty Item1 instead of an
            // exception; a found one comes back with Item2 "false".
            if (this.IsGdbExists(gdbPath))
            {
                return new Tuple<string, string, string, string>(gdbPath,"false","","");
            }

            return new Tuple<string, string, string, string>(string.Empty, "", "", "");
        }

        public Tuple<string, string, string, string> GetGdbPathFromProject()
        {
            return this._projectGdbPath;
        }

        protected virtual bool IsGdbExists(string gdbPath)
        {
            return File.Exists(gdbPath);
        }

        protected virtual Dictionary<string, Tuple<string, string, string, string>> GetCustomPathDataFromBackEndService()
        {
            return
                ATServiceProvider.GetService<SBackendService, IBackendService>().GdbSettingsOptions.GetGdbPath();
        }

        protected virtual string GetToolchainFlavourBasePath()
        {
            // Single requires exactly one installed package whose Name equals the flavour name,
            // compared case-sensitively; zero or several matches throw.
            return
                ATServiceProvider.ToolchainService.GetPackagesManager(this._toolchainName).GetInstalledPackages().Where(
                        package => string.Equals(package.Name, this._flavourName)).Single().BasePath;
        }
    }
}
