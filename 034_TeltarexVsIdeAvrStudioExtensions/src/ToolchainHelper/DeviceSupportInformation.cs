using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using System.Xml.Linq;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper
{
    /// <summary>
    /// Device specific support information
    /// </summary>
    public abstract class  DeviceSupportInformation :IDeviceSupportInformation
    {
        #region Protected memberfields

        protected readonly string ToolBasePath;
        protected readonly string ToolchainName;

        #endregion
        #region Public methods

        /// <summary>
        /// Device name from project configuration file
        /// </summary>
        /// <param name="deviceName">Device name in project configuration file</param>
        /// <returns>Device name understandable by toolchain</returns>
        public abstract string GetToolchainFriendlyDeviceName(string deviceName);
        /// <summary>
        /// Get list of supported include file names for the given device
        /// </summary>
        /// <param name="deviceName">Device name</param>
        public IEnumerable<string> GetIncludeFileNames(string deviceName)
        {
            return new List<string>();
        }

        /// <summary>
        /// Determining whether device is supported by toolchain or not
        /// </summary>
        /// <param name="deviceName">Device name</param>
        public bool IsSupported(string deviceName)
        {
            return true;
        }
        /// <summary>
        /// gets the list of libraries supported for the given device
        /// </summary>
        /// <param name="deviceName">Device name</param>
        /// <returns>List of libraries</returns>
        public abstract IEnumerable<string> GetSupportedToolchainLibraries(string deviceName);

        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        protected DeviceSupportInformation(string toolchainName, string toolBasePath)
        {
            // Derived classes resolve relative resource paths from ToolBasePath, so it must be the
            // tool's own directory.
            ToolBasePath = toolBasePath;
            ToolchainName = toolchainName;
        }

        #region Protected methods

        /// <summary>
        /// Returns empty for a null or empty name, otherwise null when neither lookup finds the
        /// device.
        /// </summary>
        protected string GetCompilerSpecificDeviceName(string deviceName)
        {
            // Guards the lookups, which call ToUpper on the name.
            if (string.IsNullOrEmpty(deviceName))
            {
                return string.Empty;
            }
            //Check for Studio flavour
            string compilerSpecificDeviceName = GetCompilerSpecificDeviceNameForStudioFlavor(deviceName);

            //if not Studio then check for custom flavours
            if (string.IsNullOrEmpty(compilerSpecificDeviceName))
            {
                // Falls back only when the first lookup gives null or empty, so a Studio entry
                // always takes priority.
                compilerSpecificDeviceName = GetCompilerSpecificDeviceNameForCustomFlavor(deviceName);
            }
            return compilerSpecificDeviceName;
        }

        /// <summary>
        /// Gets the compiler specific device name of a given studio device
        /// </summary>
        /// <param name="deviceName">Studio device</param>
        /// <returns>compiler specific device name</returns>
        protected string GetCompilerSpecificDeviceNameForStudioFlavor(string deviceName)
        {
            //First, try Studio specific flavour
            //For Studio
            string supportedPartsXMLPath = Path.Combine(ToolBasePath, @"..\..\Resources\CompilerSupportedDevices.xml");
            // The file sits two levels above the tool directory; it is looked up relative to
            // ToolBasePath rather than the extension's install path.
            return GetCompilerSpecificDeviceNameFromSupportedXml(deviceName, supportedPartsXMLPath);
        }

        /// <summary>
        /// Gets the compiler device name for a given custom device
        /// </summary>
        /// <param name="deviceName">Custom device name</param>
        /// <returns>compiler specific device name</returns>
        protected string GetCompilerSpecificDeviceNameForCustomFlavor(string deviceName)
        {
            // Repeats the empty check because this method is also protected and callable on its
            // own.
            if (string.IsNullOrEmpty(deviceName))
                return string.Empty;

            //For Others
            var supportedPartsXMLPath = Path.Combine(GccToolchainMetadataProvider.LocalPath(), @"Resources\CompilerSupportedDevices.xml");
            return GetCompilerSpecificDeviceNameFromSupportedXml(deviceName, supportedPartsXMLPath);
        }

        /// <summary>
        /// Any read or parse error is reported as a warning and yields null instead of throwing.
        /// </summary>
        protected string GetCompilerSpecificDeviceNameFromSupportedXml(string deviceName, string compilerSupportedXml)
        {
            string compilerSpecificDeviceName = null;
            try
            {
                // A missing file is not an error; it gives null like an unknown device.
                if (File.Exists(compilerSupportedXml))
                {
                    var doc = XElement.Load(compilerSupportedXml);
                    if (null != doc)
                    {
                        foreach (var descendant in doc.Descendants())
                        {
                            // The match is case-insensitive: both sides are upper-cased.
                            var currentDeviceName = deviceName.ToUpper();
                            // Any element at any depth with a StudioName attribute is a candidate.
                            var attribute = descendant.Attribute("StudioName");
                            if (null != attribute)
                            {
                                if ((attribute.Value.Trim().ToUpper().ToUpper().Equals(currentDeviceName)))
                                {
                                    // The first match wins; an element without CompilerName throws
                                    // here and is caught below as a warning.
                                    compilerSpecificDeviceName = attribute.Parent.Attribute("CompilerName").Value.Trim();
                                    break;
                                }

                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                if (ATServiceProvider.StatusService != null)
                    ATServiceProvider.StatusService.ReportWarning(string.Format("Error in getting the compiler name for device {0} from {1}", deviceName, compilerSupportedXml), ex);
            }
            return compilerSpecificDeviceName;
        }
        #endregion
    }
}
