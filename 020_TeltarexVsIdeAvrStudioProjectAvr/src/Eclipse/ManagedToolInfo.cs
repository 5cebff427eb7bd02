/*
 * Holds the options of one tool node within a toolchain configuration. The constructor invokes the
 * supplied defaults delegate with the configuration name and language to obtain a starting
 * property set. ParseInfomration then overwrites entries with each option child the parser
 * accepts, and with the outputType prefix when one is present. The device name is derived from the
 * MCU option in those properties, and IsDeviceSupported checks it against the device service.
 */
using System.Xml;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse {
    public class ManagedToolInfo {
        //To get all tools under a toolchain, path from toolchain to option & outputtype node is provided here
        private const string optionPath = "option";
        private const string outputTypePath = "outputType";
        private const string MCUAttributeName = "avr32.c.compiler.option.mcu";

        private XmlNode ToolChainNode;

        private AVR32StudioToolChainProperties _avr32StudioToolChainProperties;

        private CProject CProject;
        private string OutputFolder;
      
        public ManagedToolInfo(XmlNode toolChainNode, string configName, CProject cProject, string outputFolder, string language, ToolChainDefaultsDelegate toolChainDefaultsDelegate) {
            ToolChainNode = toolChainNode;
            // The delegate runs once, so defaults exist before parsing and stay in place for any
            // option the XML does not set.
            _avr32StudioToolChainProperties = toolChainDefaultsDelegate.Invoke(configName, language);
            this.CProject = cProject;
            OutputFolder = outputFolder;
        }

        public string DeviceName {
            get {
                string mcuType = this._avr32StudioToolChainProperties.GetStudio5ToolChainValue(MCUAttributeName).ToString();
                // Keeps the text after the last '=', e.g. "-mpart=uc3a0512" gives "uc3a0512" and
                // then "AT32uc3a0512"; with no '=', LastIndexOf returns -1 and the whole value is
                // kept.
                mcuType = mcuType.Substring(mcuType.LastIndexOf("=") + 1);
                return mcuType = "AT32" + mcuType;
            }
        }

        public bool IsDeviceSupported {
            get {
                if (string.IsNullOrEmpty(DeviceName)) {
                    return false;
                }

                IDeviceInfoService deviceServoce = ATServiceProvider.DeviceService;

                // Get the valid device parameters
                // For unsupported device it will return null
                if (deviceServoce != null && deviceServoce.GetDeviceFromName(DeviceName) == null) {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Exposes the same instance that parsing fills, so readers see every parsed override.
        /// </summary>
        public AVR32StudioToolChainProperties ToolChainProperties {
            get {
                return _avr32StudioToolChainProperties;
            }
        }

        public void ParseInfomration() {
            XmlNodeList nodeList = ToolChainNode.SelectNodes(optionPath);
            if (nodeList == null) {
                return;
            }

            foreach (XmlNode node in nodeList) {
                var toolOption = AVR32StudioToolOptionParser.Parse(node, OutputFolder, this.CProject);
                if (toolOption != null) {
                    // SetProperty is applied in document order, so a later option node with the
                    // same identity replaces an earlier value.
                    _avr32StudioToolChainProperties.SetProperty(toolOption);
                }
            }

            // Read outputtype node and extract prefix value.
            // For e.g. lib as prefix for static library case.
            XmlNode outputNode = ToolChainNode.SelectSingleNode(outputTypePath);
            // The prefix is stored as a string property keyed by the outputType's superClass; an
            // empty prefix is not stored, leaving any default in place.
            if (outputNode != null && outputNode.Attributes.Count > 0) {
                var tmpItemProperty = new AVR32ToolChainItemProperty();
                tmpItemProperty.SuperClass = GetAttributeValue(outputNode, "superClass");
                tmpItemProperty.StringValue = GetAttributeValue(outputNode, "outputPrefix");
                tmpItemProperty.Type = typeof(AVR32ToolChainStringType);
                if (tmpItemProperty.StringValue != string.Empty) {
                    _avr32StudioToolChainProperties.SetProperty(tmpItemProperty);
                }
            }
        }

        /// <summary>
        /// Returns an empty string, not null, for a missing attribute, which the prefix check above
        /// relies on.
        /// </summary>
        private string GetAttributeValue(XmlNode node, string attributeName) {
            string attributeValue = string.Empty;
            if (node.Attributes != null) {
                var attribute = node.Attributes[attributeName];
                if (attribute != null) {
                    attributeValue = attribute.Value;
                }
            }
            return attributeValue;
        }
    }
}
