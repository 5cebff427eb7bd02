/*
 * Handles a C toolchain, building on ManagedToolChainInfo. Parsing walks the tool nodes under the
 * toolchain node and picks out the C linker, under either of its two display names. It wraps that
 * node in a ManagedToolInfo seeded with the linker defaults and parses it, and only then lets the
 * base class parse. The constructor installs the C variant of the AVR32-to-Studio 5 mapper.
 * Populating Studio 5 data registers the linker's properties before the base class does its own
 * work.
 */
using System.Collections.Generic;
using System.Xml;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse {
    public class ManagedCToolChainInfo : ManagedToolChainInfo {
        private const string CLinkerAttributeNameV1 = "AVR32/GNU C Linker";
        private const string CLinkerAttributeName = "32-bit AVR/GNU C Linker";
      
        /// <summary>
        /// Stays null when no tool node carries either linker name.
        /// </summary>
        public ManagedToolInfo CLinkerToolInfo;

        public ManagedCToolChainInfo(XmlNode configNode, string configName, CProject cProject, string outputFolder)
            : base(configNode, configName, cProject, outputFolder) {
            _avr32To5ToolchainMapper = new AVR32ToStudio5CToolChainMapper();
        }

        public override string Language {
            get { return "C"; }
        }

        internal override void ParseInformation() {
            XmlNodeList nodeList = ToolChainNode.SelectNodes(ToolPath);
            if (nodeList == null) {
                return;
            }

            foreach (XmlNode node in nodeList) {
                // Nodes without attributes cannot carry a name, so they are skipped.
                if (node.Attributes.Count == 0) {
                    continue;
                }

                var nodeNameAttribute = node.Attributes[NameAttribute];

                if (nodeNameAttribute == null || nodeNameAttribute.Value == null) {
                    continue;
                }

                switch (nodeNameAttribute.Value) {
                    // The current and older linker names are handled alike; a later matching node
                    // overwrites the earlier ToolInfo.
                    case CLinkerAttributeName:
                    case CLinkerAttributeNameV1:
                        var absDefaultLinkerPropertiesForC = new ToolChainDefaultsDelegate(AVR32StudioToolchainDefaultPropeties.GetLinkerToolChainDefaults);
                        CLinkerToolInfo = new ManagedToolInfo(node, ConfigName, this.CProject, this.OutputFolder, this.Language, absDefaultLinkerPropertiesForC);
                        CLinkerToolInfo.ParseInfomration();
                        break;

                    default:
                        continue;
                }
            }

            // Runs only after the linker is parsed; when SelectNodes returns null the early return
            // skips the base parsing too.
            base.ParseInformation();
        }

        internal override void PopulateStudio5ToolchainData() {
            // The linker's property names must be added before the base populates the Studio 5
            // toolchain data.
            AddToolchainPropertiesNameListIfNotExist(CLinkerToolInfo);
            base.PopulateStudio5ToolchainData();
        }

        protected override void ConstructAvrStudio5ToolchainData(IDictionary<string, AVR32ToolChainItemProperty> toolchainDictionary) {
            ProjectToolchainOptions = AVR32ToAVRStudio5ToolChainGenerator.ConstructAvrStudio5ToolChainData(toolchainDictionary, Language);
        }
    }
}
