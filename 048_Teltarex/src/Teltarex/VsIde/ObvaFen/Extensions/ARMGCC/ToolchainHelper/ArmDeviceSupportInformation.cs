/*
 * Answers device-support queries for the ARM GCC toolchain, given a tool base path and a platform.
 * A device counts as supported when the device service reports an architecture listed either in
 * SupportedCPUList.xml one folder above the tools or in the CPU list printed by arm-none-eabi-gcc
 * --target-help, with the XML checked first. The gcc output is cached in a static dictionary
 * shared by all instances. Supported libraries are the .a files found under the toolchain that
 * also appear in the platform's allowed list.
 */
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper
{
	public class ArmDeviceSupportInformation : IDeviceSupportInformation
    {
        /// <summary>
        /// The XML file and the library folder are both resolved relative to the parent of
        /// toolBasePath, while gcc is resolved inside it.
        /// </summary>
        public ArmDeviceSupportInformation(string toolBasePath, Platforms platform)
        {
            this._toolBasePath = toolBasePath;
            this._mPlatform = platform;
        }

        public IEnumerable<string> GetIncludeFileNames(string deviceName)
        {
            return Enumerable.Empty<string>();
        }

        public IEnumerable<string> GetSupportedToolchainLibraries(string deviceName)
        {
            // Library files are searched recursively under the arm-none-eabi folder beside the
            // base path and reduced to bare file names, so a library present in several subfolders
            // repeats until Distinct removes the duplicates.
            IEnumerable<string> addedLibraries = Directory.EnumerateFiles(Path.Combine(Path.GetFullPath(Path.Combine(this._toolBasePath, @"..\")), @"arm-none-eabi"), "*.a", SearchOption.AllDirectories).Select(file => Path.GetFileName(file));
            IEnumerable<string> librariesToInclude = ToolchainLibraries.GetLibrariesToInclude(_mPlatform.ToString());
            // Only names also present in the platform's list remain. TrimEnd then strips any
            // trailing run of '.' and 'a' characters, so "libm.a" becomes "libm".
            return addedLibraries.Distinct().Intersect(librariesToInclude).Select(library => library.TrimEnd('.','a'));
        }

        public string GetToolchainFriendlyDeviceName(string name)
        {
            string deviceCore = string.Empty;
            // Without a device service the result is an empty string; otherwise it is the device's
            // architecture in lower case.
            IDeviceInfoService deviceInfoService = ATServiceProvider.DeviceService;
            if (deviceInfoService != null)
            {
                deviceCore = deviceInfoService.GetDeviceFromName(name).Architecture.ToLower();
            }
            return deviceCore;
        }

        public bool IsSupported(string deviceName)
        {
            bool isSupported = false;
            bool retValue = false;
            // False is returned when the device service is absent, when the device name is
            // unknown, or when neither source lists the device's architecture.
            IDeviceInfoService deviceInfoService = ATServiceProvider.DeviceService;
            if (deviceInfoService != null)
            {
                global::ObvaFen.Services.Device.IDevice device = deviceInfoService.GetDeviceFromName(deviceName);
                if (device != null)
                {
                    string deviceCore = device.Architecture;
                    isSupported = IsArchitectureSupported(deviceCore);
                }
                if (isSupported)
                {
                    retValue = true;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Function to determine the support of a architecture by using the sources available for the ARM GCC toolchain
        /// We first check for the supported architecture in SupportedCPUList.xml.
        /// If the XML does not have the support the gcc tool is queried for the list of supported architectures.
        /// </summary>
        /// <param name="architecture">architecture</param>
        /// <returns>Device support</returns>
        private bool IsArchitectureSupported(string architecture)
        {
            //  Check if the device is supported using the Supported CPUList file
            bool isArchitectureSupported = false;
            // The XML lookup is tried first, so the gcc process is started only when the XML is
            // missing, cannot be read, or does not list the architecture.
            string supportedCPUList = Path.Combine(_toolBasePath, @"..\SupportedCPUList.xml");
            isArchitectureSupported = CheckArchitectureSupportUsingXMLQuery(architecture, supportedCPUList);
            if (isArchitectureSupported == false)
            {
                //  If the XML does not list this architecture then query the gcc tool for its supported architectures
                string queryTool = Path.Combine(_toolBasePath, "arm-none-eabi-gcc.exe");
                isArchitectureSupported = CheckArchitectureSupportUsingToolQuery(architecture, queryTool);
            }
            return isArchitectureSupported;
        }

        /// <summary>
        /// Caches the --target-help output per tool path and is shared across instances, so gcc
        /// normally runs once per tool; _sync guards additions to it.
        /// </summary>
        static Dictionary<string, string> _targetHelpCache = new Dictionary<string, string>();
        private static object _sync = new object();

        /// <summary>
        /// Function to check architecture support using the XML for the target specified
        /// </summary>
        /// <param name="architecture">ARM Arch of interest</param>
        /// <param name="supportedCPUListXml">XML to query</param>
        /// <returns> </returns>
        private bool CheckArchitectureSupportUsingXMLQuery(string architecture, string supportedCPUListXml)
        {
            bool isSupported = false;
            try
            {
                if (File.Exists(supportedCPUListXml))
                {
                    // Elements are streamed, and the loop stops at the first CPU element whose
                    // name attribute matches case-insensitively.
                    using (XmlReader tempReader = XmlReader.Create(supportedCPUListXml))
                    {
                        while (tempReader.Read())
                        {
                            if (tempReader.NodeType == XmlNodeType.Element && tempReader.Name == "CPU" && tempReader.HasAttributes == true)
                            {
                                if (String.Equals(tempReader.GetAttribute("name"), architecture, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    isSupported = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as malformed XML, is reported as a warning when a status
                // service exists, and the value found so far is returned.
                if (ATServiceProvider.StatusService != null)
                {
                    ATServiceProvider.StatusService.ReportWarning(String.Format("Error in checking {0} support from {1}", architecture, supportedCPUListXml), ex);
                }
            }
            return isSupported;
        }

        /// <summary>
        /// Function to check architecture support using the tool
        /// </summary>
        /// <param name="architecture">ARM arch</param>
        /// <param name="queryTool">ARM toolchain query tool to use</param>
        /// <returns> </returns>
        private bool CheckArchitectureSupportUsingToolQuery(string architecture, string queryTool)
        {
            bool isSupported = false;
            try
            {
                string targetHelpOut = string.Empty;
                // A cached entry is used only while the tool file still exists; otherwise gcc runs
                // again, and its output is stored only if no other caller stored an entry first.
                if (_targetHelpCache.ContainsKey(queryTool) && File.Exists(queryTool))
                    targetHelpOut = _targetHelpCache[queryTool];
                else
                {
                    targetHelpOut = ToolchainUtils.GetUtilityVersion(queryTool, "--target-help");
                    lock (_sync)
                    {
                        if (!_targetHelpCache.ContainsKey(queryTool))
                            _targetHelpCache.Add(queryTool, targetHelpOut);
                    }
                }

                if (!string.IsNullOrEmpty(targetHelpOut))
                {
                    // Group 1 is the header line, and group 2 is the run of letters, digits,
                    // hyphens and whitespace that follows it.
                    Regex reg = new Regex(@"(?m)(Known ARM CPUs \(for use with the -mcpu= and -mtune= options\):)([a-zA-Z0-9\-\s\n]*)$");
                    if (reg.Match(targetHelpOut).Success)
                    {
                        // Regex.Split keeps captured groups in its result, so element 0 is the
                        // text before the header, element 1 is the header and element 2 is the CPU
                        // list.
                        string[] splitString = reg.Split(targetHelpOut);
                        int indexOfcpuList = 2;
                        // Word boundaries keep the match whole: "cortex-m3" matches in "cortex-m3
                        // cortex-m4" but not inside "cortex-m33".
                        isSupported = Regex.IsMatch(splitString[indexOfcpuList], string.Format(@"\b{0}\b", architecture), RegexOptions.IgnoreCase);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from running gcc or from matching are reported as warnings, and the
                // method then returns false.
                if (ATServiceProvider.StatusService != null)
                {
                    ATServiceProvider.StatusService.ReportWarning(String.Format("Error in checking {0} support from {1}", architecture, queryTool), ex);
                }
            }

            return isSupported;
        }

        /// <summary>
        /// Both values are set once in the constructor; the platform's name selects the allowed
        /// library list.
        /// </summary>
        private readonly string _toolBasePath;
        readonly Platforms _mPlatform;
    }
}
