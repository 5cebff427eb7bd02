/*
 * Answers device questions for the AVR assembler toolchain. A device counts as supported when its
 * name starts with at in any case, and names are shortened to toolchain form by replacing the
 * first matching family prefix. Include-file and library queries return empty collections. A
 * private helper can read a named attribute of a device entry from supported-devices.xml in the
 * package whose name was given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using System.Xml;
using Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.ToolchainOptions;
namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.ToolchainHelper
{

    /// <summary>
    /// AVR Assembler toolchain AvrAssemblerDeviceSupportInformation implementation.
    /// </summary>
    public class AvrAssemblerDeviceSupportInformation : IDeviceSupportInformation
    {
        /// <summary>
        /// Looked up in the assembler packages manager by GetAttributeValue to find the package
        /// folder.
        /// </summary>
        private string _packageName = string.Empty;

        public AvrAssemblerDeviceSupportInformation(string packageName)
        {
            _packageName = packageName;
        }

        /// <summary>
        /// Get the toolchain friendly device name based on the full device name (for example ATmega328P
        /// would have a toolchain friendly name of m328p)
        /// </summary>
        /// <param name="deviceName">full device name</param>
        /// <returns>The toolchain specific friendly device name</returns>
        public string GetToolchainFriendlyDeviceName(string deviceName)
        {
            // Lowercasing makes matching case-insensitive, and the first prefix found wins; a null
            // name throws. ATmega328P gives m328p, ATtiny85 gives tn85 and AT90S8515 gives 8515,
            // while ATxmega names come back only lowercased.
            string lower = deviceName.ToLower();

            // This mapping is done after looking at the toolchain code.
            if (lower.Contains("atmega"))
            {
                return lower.Replace("atmega", "m");
            }

            if (lower.Contains("attiny"))
            {
                return lower.Replace("attiny", "tn");
            }

            if (lower.Contains("at90s"))
            {
                return lower.Replace("at90s", "");
            }

            if (lower.Contains("at90pwm"))
            {
                return lower.Replace("at90pwm", "pwm");
            }

            if (lower.Contains("at90can"))
            {
                return lower.Replace("at90can", "can");
            }

            if (lower.Contains("at90usb"))
            {
                return lower.Replace("at90usb", "usb");
            }

            if (lower.Contains("atxmega"))
            {
                return lower.Replace("atxmega", "atxmega");
            }

            return lower;
        }

        public IEnumerable<string> GetIncludeFileNames(string deviceName)
        {
            return new List<string>();
        }

        public bool IsSupported(string deviceName)
        {
            // For example, ATmega328P and attiny85 pass, while null, an empty name or xmega128
            // fail.
            var result = false;

            // NULL check and empty check
            if (!string.IsNullOrEmpty(deviceName))
            {
                // For now just use the prefix at and ignore the case.
                result = deviceName.StartsWith("at", StringComparison.OrdinalIgnoreCase);
            }

            return result; 
        }

        public IEnumerable<string> GetSupportedToolchainLibraries(string deviceName)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Walks each device element in document order and returns the requested attribute of the
        /// first one whose name matches case-insensitively. A missing service, manager, package or
        /// match gives string.Empty. The XML path is BasePath followed by \supported-devices.xml.
        /// An element lacking a name attribute, or a matching one lacking the requested attribute,
        /// throws on .Value.
        /// </summary>
        private string GetAttributeValue(string attributeName, string deviceName)
        {
            var serviceProvider = ATServiceProvider.ToolchainService;
            if (serviceProvider != null)
            {
                var packageManager = serviceProvider.GetPackagesManager("com.Teltarex.AVRAssembler");
                if (packageManager != null)
                {
                    var package = packageManager.Find(_packageName);
                    if (package != null)
                    {
                        var xmldoc = new XmlDocument();
                        xmldoc.Load(package.BasePath + "\\supported-devices.xml");
                        var nodeList = xmldoc.GetElementsByTagName("device");
                        for (var index = 0; index < nodeList.Count; index++)
                        {
                            var attrList = nodeList[index].Attributes;
                            if (attrList != null && attrList["name"].Value.Equals(deviceName, StringComparison.OrdinalIgnoreCase))
                            {
                                return attrList[attributeName].Value;
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }
    }
}
