using System;
using System.IO;
using System.Linq;
using ObvaFen.Services;
using Toolchain.XC8ToolchainProvider.XC8Common.DeviceSupport;
namespace Toolchain.XC8ToolchainProvider.XC8Common.ToolchainOptionsHelper
{
    /// <summary>
    /// Provides MDFP path for the active device 
    /// </summary>
    public class XC8MdfpPathProvider
    {
        /// <summary>
        /// Defines PackPath EnvironmentVariable.Defined in xc8/lib/newmakemplab.mk,xc8/lib/newmakemplab.inc,
        /// xc8/bin/maketools.py,xc8/bin/buildpath.mk
        /// </summary>
        public const string PackPathEnvironmentVariableName = "Device_Startup_ROOT";

        /// <summary>
        /// This is the name of a process environment variable that holds the pack repository root.
        /// </summary>
        private const string PackRepoDirectoryName = "PackRepoDir";

        private PDSCParser parser;

        /// <summary>
        /// Constructor
        /// </summary>
        public XC8MdfpPathProvider() : this(new PDSCParser())
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parser">Parser instance</param>
        public XC8MdfpPathProvider(PDSCParser parser)
        {
            // The parser is required because GetMdfpPath always calls it.
            if (parser == null)
            {
                throw new ArgumentNullException("parser");
            }

            this.parser = parser;
        }

        /// <summary>
        /// Gets the mdfp directory path ProjectPackContext 
        /// </summary>
        public string PackPathFromEnviromentVariable
        {
            get
            {
                //This is the path of the pack with which this project is created(Old path as contained within project)
                string packPathFromProject = Environment.GetEnvironmentVariable(PackPathEnvironmentVariableName, EnvironmentVariableTarget.Process);
                string packLocation = string.Empty;
                // An unset variable yields an empty string. An existing directory is used as is;
                // otherwise the same owner/name/version is looked up under the repository.
                if (!string.IsNullOrEmpty(packPathFromProject))
                {
                    if (Directory.Exists(packPathFromProject))
                    {
                        packLocation = packPathFromProject;
                    }
                    else
                    {
                        packLocation = this.getPackFromRepo(packPathFromProject);
                    }
                }

                return packLocation;
            }
        }

        /// <summary>
        /// Gets the Pack Repo Directory path
        /// </summary>
        public static string PackRepoDirectory
        {
            get
            {
                // Returns null if the variable is unset.
                return Environment.GetEnvironmentVariable(PackRepoDirectoryName, EnvironmentVariableTarget.Process);
            }
        } 

        /// <summary>
        /// Gets the MDFP path of the selected device           
        /// </summary>      
        /// <param name="mdfpPath">MDFP path</param>
        /// <returns>True if custom path exists, else false</returns>
        public virtual bool GetMdfpPath(string deviceName, out string mdfpPath)
        {
            bool result = false;
            mdfpPath = string.Empty;

            // An empty device name returns false and leaves mdfpPath empty.
            if (!string.IsNullOrEmpty(deviceName))
            {
                string packPathFromProject = this.PackPathFromEnviromentVariable;

                string relativeDevicePath = string.Empty;
                try
                {
                    // GetPDSCPath returns null or empty when no .pdsc file exists; the parser then
                    // throws an ArgumentException, which is reported as a warning below.
                    relativeDevicePath = this.parser.getXC8MetadataFromPDSC(deviceName, this.GetPDSCPath(packPathFromProject));
                }
                catch
                {
                    // MDF parsing failed. We don't need to update MDFP path and let mkdspsup find the path.
                    ATServiceProvider.StatusService.ReportStatus(new Status(17000, StatusSeverity.Warning, "Unable to parse PDSC"));
                }

                // The relative path is combined with the environment pack path, not with a
                // repository-resolved path; the Directory.Exists check below guards the result.
                if (!string.IsNullOrEmpty(relativeDevicePath))
                {
                    //relativeDevicePath from PDSC is same as mdfpLocation relative path.Also the directory is guaranteed to exist in PackRepoDir folder
                    string devicePath = Path.Combine(packPathFromProject, relativeDevicePath);

                    if (Directory.Exists(devicePath))
                    {
                        mdfpPath = devicePath;
                        // True is returned only when the combined device directory exists on disk.
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the MDFP path from the Pack repository
        /// </summary>
        /// <param name="packPathFromProject">Pack path (as in project)</param>
        /// <returns>Corresponding device pack path in the Pack repository</returns>
        private string getPackFromRepo(string packPathFromProject)
        {
            string resolvedPath = string.Empty;

            try
            {
                // String manipulation to get the path of the pack in the pack repo.
                // ex. project path is => ResolvedPath = C:\Program Files (x86)\Teltarex\Studio\7.0\packs\Teltarex\ATmega_DFP\1.4.1116\
                // and this is converted to => packFromRepo = ATmega_DFP\1.4.1116\
                // This value is appended to the repository path to get the actual pack path in the repo
                packPathFromProject = packPathFromProject.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string version = Path.GetFileName(packPathFromProject);
                // The last three path segments are read as owner, name and version. For example,
                // "...\Teltarex\ATmega_DFP\1.4.1116" maps to "<repo>\Teltarex\ATmega_DFP\1.4.1116". A
                // trailing separator is removed before the segments are read.
                string name = Path.GetFileName(Path.GetDirectoryName(packPathFromProject));
                string owner = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(packPathFromProject)));
                // Path.Combine throws when PackRepoDirectory is null; the catch then reports a
                // warning and returns empty.
                string path = Path.Combine(PackRepoDirectory, owner, name, version);
                if (Directory.Exists(path))
                {
                    resolvedPath = path;
                }
            }
            catch(Exception exception)
            {
                resolvedPath = string.Empty;
                ATServiceProvider.StatusService.ReportStatus(new Status(17000, StatusSeverity.Warning, string.Format("Unable to retrieve pack path due to exception: {0}", exception.Message)));
            }

            return resolvedPath;
        }

        /// <summary>
        /// Gets the PDSC file path
        /// </summary>
        /// <param name="packPath">Device pack path</param>
        /// <returns>PDSC path</returns>
        private string GetPDSCPath(string packPath)
        {
            string pdscFolderPath = string.Empty;
            if (!string.IsNullOrEmpty(packPath) && Directory.Exists(packPath))
            {
                // Only the top-level directory is searched, and the first .pdsc found wins;
                // enumeration order is not defined.
                pdscFolderPath = Directory.EnumerateFiles(packPath, "*.pdsc").FirstOrDefault();
            }

            return pdscFolderPath;
        }

        /// <summary>
        /// Checks if the MDFP path exists for the device
        /// </summary>
        /// <param name="deviceName">Name of the device</param>
        /// <returns>True if MDFP path exists for the given pack and device</returns>
        public virtual bool IsMdfpPathExistsForCurrentPack(string deviceName)
        {
            string unused = string.Empty;
            // The path is discarded; only whether one exists matters here.
            return this.GetMdfpPath(deviceName, out unused);
        }
    }
}
