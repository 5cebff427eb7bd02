/*
 * Handles a C++ toolchain, building on ManagedToolChainInfo. Parsing walks the tool nodes under
 * the toolchain node and matches the C++ compiler and the C++ linker by display name, accepting
 * both the current and the older "AVR32/" naming. Each match gets its own ManagedToolInfo seeded
 * from the matching defaults delegate, compiler or linker, and is parsed right away. After the
 * loop the base class parses. The C++ mapper is set in the constructor, and both tools' properties
 * are registered before the base populates Studio 5 data.
 */
using System.Collections.Generic;
using System.Xml;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse {
    public class ManagedCppToolChainInfo : ManagedToolChainInfo {
        private const string CppCompilerAttributeNameV1 = "AVR32/GNU C++ Compiler";
        private const string CppCompilerAttributeName = "32-bit AVR/GNU C++ Compiler";
        private const string CppLinkerAttributeNameV1 = "AVR32/GNU C++ Linker";
        private const string CppLinkerAttributeName = "32-bit AVR/GNU C++ Linker";
               
        /// <summary>
        /// Either field stays null when its tool name is absent from the configuration.
        /// </summary>
        public ManagedToolInfo CppCompilerToolInfo;
        public ManagedToolInfo CppLinkerToolInfo;
        
        public ManagedCppToolChainInfo(XmlNode configNode, string configName, CProject cProject, string outputFolder)
            : base(configNode, configName, cProject, outputFolder) {
            _avr32To5ToolchainMapper = new AVR32ToStudio5CppToolChainMapper();
        }

        public override string Language {
            get { return "CPP"; }
        }

        internal override void ParseInformation() {
            XmlNodeList nodeList = ToolChainNode.SelectNodes(ToolPath);
            if (nodeList == null) {
                return;
            }

            foreach (XmlNode node in nodeList) {
                if (node.Attributes.Count == 0) {
                    continue;
                }

                var nodeNameAttribute  = node.Attributes[NameAttribute];
                if (nodeNameAttribute == null || nodeNameAttribute.Value == null) {
                    continue;
                }

                // Names are matched exactly and case-sensitively; any other tool, such as an
                // assembler or archiver, falls to default and is ignored here.
                switch(nodeNameAttribute.Value) {
                    case CppCompilerAttributeName:
                    case CppCompilerAttributeNameV1:
                        // Compiler defaults come from GetCompilerToolChainDefaults, linker
                        // defaults from GetLinkerToolChainDefaults, each invoked for this
                        // configuration name and the "CPP" language.
                        var absDefaultCompilerPropertiesForCpp = new ToolChainDefaultsDelegate(AVR32StudioToolchainDefaultPropeties.GetCompilerToolChainDefaults);
                        CppCompilerToolInfo = new ManagedToolInfo(node, ConfigName, this.CProject, this.OutputFolder, this.Language, absDefaultCompilerPropertiesForCpp);
                        CppCompilerToolInfo.ParseInfomration();
                        break;

                    case CppLinkerAttributeName:
                    case CppLinkerAttributeNameV1:
                        var absDefaultLinkerPropertiesForCpp = new ToolChainDefaultsDelegate(AVR32StudioToolchainDefaultPropeties.GetLinkerToolChainDefaults);
                        CppLinkerToolInfo = new ManagedToolInfo(node, ConfigName, this.CProject, this.OutputFolder, this.Language, absDefaultLinkerPropertiesForCpp);
                        CppLinkerToolInfo.ParseInfomration();
                        break;

                    default:
                        continue;
                }
            }

            // Base parsing follows the tool-specific parsing, and it is skipped entirely if
            // SelectNodes returned null.
            base.ParseInformation();
        }

        internal override void PopulateStudio5ToolchainData() {
            // Compiler first, then linker; both are registered before the base call builds the
            // Studio 5 toolchain data.
            AddToolchainPropertiesNameListIfNotExist(CppCompilerToolInfo);
            AddToolchainPropertiesNameListIfNotExist(CppLinkerToolInfo);
            base.PopulateStudio5ToolchainData();
        }

        protected override void ConstructAvrStudio5ToolchainData(IDictionary<string, AVR32ToolChainItemProperty> toolchainDictionary) {
            ProjectToolchainOptions = AVR32ToAVRStudio5ToolChainGenerator.ConstructAvrStudio5ToolChainData(toolchainDictionary, Language);
        }
    }
}
