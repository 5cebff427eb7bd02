/*
 * Base model for the tool chain of one managed build configuration. ParseInformation reads the
 * tool nodes under folderInfo/toolChain and creates a ManagedToolInfo for the C compiler,
 * preprocessing assembler, assembler and archiver when found, matching either of two display names
 * for each. PopulateStudio5ToolchainData then gathers the properties of all collected tools, keys
 * them by the ID the mapper returns for each property's SuperClass, and hands that dictionary to
 * the derived class's ConstructAvrStudio5ToolchainData. Derived classes supply Language and can
 * add tools to toolchainPropNameList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse
{
    public abstract class ManagedToolChainInfo
    {
        private const string ToolchainPath = "folderInfo/toolChain";
        protected const string ToolPath = "tool";

        protected const string NameAttribute = "name";

        // AVR v1 compatible
        private const string CCompilerAttributeNameV1 = "AVR32/GNU C Compiler";
        /// <summary>
        /// Each tool is recognised by either of two names, and both cases share one branch below.
        /// </summary>
        private const string CCompilerAttributeName = "32-bit AVR/GNU C Compiler";

        // AVR v1 compatible
        private const string PreProcessorAttributeNameV1 = "AVR32/GNU Preprocessing Assembler";
        private const string PreProcessorAttributeName = "32-bit AVR/GNU Preprocessing Assembler";
        
        private const string ArchiverAttributeNameV1 = "AVR32/GNU Archiver";
        private const string ArchiverAttributeName = "32-bit AVR/GNU Archiver";
        
        private const string AssemblerAttributeNameV1 = "AVR32/GNU Assembler";
        private const string AssemblerAttributeName = "32-bit AVR/GNU Assembler";
        
        /// <summary>
        /// Null when configNode is null or has no folderInfo/toolChain child.
        /// </summary>
        private readonly XmlNode _toolChainNode;
        public ManagedToolInfo CCompilerToolInfo;
        public ManagedToolInfo PreprocessToolInfo;
        public ManagedToolInfo AssemblerToolInfo;
        public ManagedToolInfo ArchiverToolInfo;
        /// <summary>
        /// Not assigned in this class; MapCompilerToolChainData dereferences it, so a subclass must
        /// set it before ParseInformation runs.
        /// </summary>
        protected AVR32ToStudio5ToolChainMapper _avr32To5ToolchainMapper;
        /// <summary>
        /// Tools whose properties get merged; duplicates are skipped, so null can be held at most
        /// once.
        /// </summary>
        protected List<ManagedToolInfo> toolchainPropNameList;
        public ProjectToolchainOptions ProjectToolchainOptions;

        public abstract string Language
        {
            get;
        }

        /// <summary>
        /// configName is whatever the caller passes; CProject passes the last dot-separated part of
        /// the configuration's parent attribute.
        /// </summary>
        public ManagedToolChainInfo(XmlNode configNode, string configName, CProject cProject, string outputFolder)
        {
            OutputFolder = outputFolder;
            ConfigName = configName;
            CProject = cProject;

            if (configNode != null)
            {
                _toolChainNode = configNode.SelectSingleNode(ToolchainPath);
            }

            toolchainPropNameList = new List<ManagedToolInfo>();
        }

        /// <summary>
        /// Taken from the C compiler tool; empty if no compiler node was found.
        /// </summary>
        public string DeviceName
        {
            get
            {
                if (CCompilerToolInfo == null)
                {
                    return string.Empty;
                    
                }
                return CCompilerToolInfo.DeviceName;
            }
        }

        public bool IsDeviceSupported
        {
            get
            {
                if (CCompilerToolInfo == null)
                {
                    return false;
                }
                return CCompilerToolInfo.IsDeviceSupported;
            }
        }

        public CProject CProject { get; private set; }

        public string ConfigName { get; private set; }
        public string OutputFolder { get; private set; }

        protected XmlNode ToolChainNode
        {
            get
            {
                return _toolChainNode;
            }
        }

        internal virtual void ParseInformation()
        {
            // Call once after construction; it fills the tool infos and then the Studio 5 data in
            // one pass.
            var xmlNodeList = _toolChainNode.SelectNodes(ToolPath);
            
            if (xmlNodeList==null)
            {
                return;
            }

            foreach (XmlNode node in xmlNodeList)
            {
                // Tools without attributes or without a name are skipped, and names matching no
                // case are ignored.
                if (node.Attributes.Count == 0)
                {
                    continue;
                }

                var nameAttribute = node.Attributes[NameAttribute];

                if (nameAttribute == null || nameAttribute.Value == null)
                {
                    continue;
                }

                string name = nameAttribute.Value;

                switch (name)
                {
                    case CCompilerAttributeNameV1:
                    case CCompilerAttributeName:
                        ToolChainDefaultsDelegate cCompilerDelegate = AVR32StudioToolchainDefaultPropeties.GetCompilerToolChainDefaults;
                        // The compiler is always parsed as 'C', whatever Language says, while the
                        // other tools use the subclass's Language. If several nodes share a name,
                        // the last one wins.
                        CCompilerToolInfo = new ManagedToolInfo(node, ConfigName, CProject, OutputFolder, "C", cCompilerDelegate);
                        CCompilerToolInfo.ParseInfomration();
                        break;

                    case PreProcessorAttributeNameV1:
                    case PreProcessorAttributeName:
                        ToolChainDefaultsDelegate preProcDelegate = AVR32StudioToolchainDefaultPropeties.GetPreprocessorToolChainDefaults;
                        PreprocessToolInfo = new ManagedToolInfo(node, ConfigName, CProject, OutputFolder, Language, preProcDelegate);
                        PreprocessToolInfo.ParseInfomration();
                        break;

                    case AssemblerAttributeNameV1:
                    case AssemblerAttributeName:
                        ToolChainDefaultsDelegate asmDelegate = AVR32StudioToolchainDefaultPropeties.GetAssemblerToolChainDefaults;
                        AssemblerToolInfo = new ManagedToolInfo(node, ConfigName, CProject, OutputFolder, Language, asmDelegate);
                        AssemblerToolInfo.ParseInfomration();
                        break;

                    case ArchiverAttributeNameV1:
                    case ArchiverAttributeName:
                        ToolChainDefaultsDelegate arcDelegate = AVR32StudioToolchainDefaultPropeties.GetArchiverToolChainDefaults;
                        ArchiverToolInfo = new ManagedToolInfo(node, ConfigName, CProject, OutputFolder, Language, arcDelegate);
                        ArchiverToolInfo.ParseInfomration();
                        break;
                }
            }

            // Runs even when no tool matched; all four tool fields may then be null.
            PopulateStudio5ToolchainData();
        }

        internal virtual void PopulateStudio5ToolchainData()
        {
            // Order fixed as compiler, preprocessor, assembler, archiver, after any tools a
            // subclass added earlier; properties are merged in list order.
            AddToolchainPropertiesNameListIfNotExist(CCompilerToolInfo);
            AddToolchainPropertiesNameListIfNotExist(PreprocessToolInfo);
            AddToolchainPropertiesNameListIfNotExist(AssemblerToolInfo);
            AddToolchainPropertiesNameListIfNotExist(ArchiverToolInfo);

            var toolchainProperties = new List<AVR32ToolChainItemProperty>();

            foreach (var managedToolChainInfo in toolchainPropNameList)
            {
                if (managedToolChainInfo != null && managedToolChainInfo.ToolChainProperties != null)
                {
                    // Only tools with a property set contribute; each pass copies the growing list
                    // into a new one.
                    toolchainProperties = toolchainProperties.Concat(managedToolChainInfo.ToolChainProperties.GetProperties()).ToList();
                }
            }

            var toolchainDictionary = MapCompilerToolChainData(toolchainProperties);

            ConstructAvrStudio5ToolchainData(toolchainDictionary);
        }

        /// <summary>
        /// Receives only properties whose SuperClass mapped to an ID; the dictionary is empty when
        /// none did.
        /// </summary>
        protected abstract void ConstructAvrStudio5ToolchainData(IDictionary<string, AVR32ToolChainItemProperty> toolchainDictionary);

        private Dictionary<string, AVR32ToolChainItemProperty> MapCompilerToolChainData(List<AVR32ToolChainItemProperty> toolchainProperties)
        {
            var toolchainDictionary = new Dictionary<string, AVR32ToolChainItemProperty>();

            foreach (var avr32ToolChainItem in toolchainProperties)
            {
                // Properties whose SuperClass maps to a null or empty ID are dropped. Two
                // properties mapping to the same ID make Add throw ArgumentException, ending the
                // parse.
                var avr32ToToolchainId = _avr32To5ToolchainMapper.GetAVRStudio5ToolChainID(avr32ToolChainItem.SuperClass);

                if (!string.IsNullOrEmpty(avr32ToToolchainId))
                {
                    toolchainDictionary.Add(avr32ToToolchainId, avr32ToolChainItem);
                }
            }

            return toolchainDictionary;
        }

        protected void AddToolchainPropertiesNameListIfNotExist(ManagedToolInfo managedToolChainInfo)
        {
            // Uses the list's default equality, so a tool info already listed is not added again.
            if (!toolchainPropNameList.Contains(managedToolChainInfo))
            {
                toolchainPropNameList.Add(managedToolChainInfo);
            }
        }
    }
}
