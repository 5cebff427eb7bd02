/*
 * Builds per-file compiler flag overrides from the fileInfo children of a configuration node. For
 * each fileInfo it gathers the option nodes of the compiler tool that fits the project language
 * and parses each one into a toolchain property. It then maps each property's superClass to a
 * Studio 5 toolchain id and turns the mapped set into a flag string through the same generator
 * used at project level. The resulting FileOption holds the file's resourcePath, swapped for a
 * linked file's full path when one is listed. For assembler sources the debug level is reduced to
 * plain -g. Each call to ParseFileInfo appends to FileOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32;
using ProjectImporter.Core.ProjectConfig;
using ProjectImporter.Core.Utilities;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse {
    public class ManagedFileLevelToolChainInfo {
        private const string FileInfoNode = "fileInfo";
        private const string Tool = "tool";
        private const string Option = "option";

        // This is the fileinfo tool attribute in the eclipse project of the AVR32 toolchain
        private const string CCompilerAttributeNameV1 = "AVR32/GNU C Compiler";
        private const string CCCompilerAttributeNameV1 = "AVR32/GNU C++ Compiler";
        private const string CCompilerAttributeName = "32-bit AVR/GNU C Compiler";
        private const string CCCompilerAttributeName = "32-bit AVR/GNU C++ Compiler";
        /// <summary>
        /// The resourcePath attribute names the file a FileOption applies to.
        /// </summary>
        private const string FileNameWithPath = "resourcePath";
        /// <summary>
        /// Read both as the fileInfo's name, passed to the flag generator, and as a tool node's
        /// name, matched against the compiler names.
        /// </summary>
        private const string Name = "name";

        /// <summary>
        /// Filled only by PopulateFileOption; repeated ParseFileInfo calls add duplicates rather
        /// than replacing entries.
        /// </summary>
        public List<FileOption> FileOptions;

        private readonly XmlNode ConfigNode;
        private CProject CProject;
        private string OutputFolder;
        /// <summary>
        /// Pairs of project-relative name (Item1) and full path (Item2), used to resolve a linked
        /// file's real location.
        /// </summary>
        private IEnumerable<Tuple<string, string>> LinkedFiles;
        private AVR32ToStudio5ToolChainMapper _avr32To5ToolchainMapper;
     
        public ManagedFileLevelToolChainInfo(XmlNode configNode, CProject cProject, string outputFolder, IEnumerable<Tuple<string, string>> linkedFiles) {
            CProject = cProject;
            ConfigNode = configNode;
            OutputFolder = outputFolder;
            FileOptions = new List<FileOption>();
            LinkedFiles = linkedFiles;
            // The mapper is chosen once from IsCppProject, matching the compiler that
            // CanParseAttribute accepts, so option superClass ids map against the right language.
            _avr32To5ToolchainMapper = CProject.IsCppProject ? (AVR32ToStudio5ToolChainMapper)new AVR32ToStudio5CppToolChainMapper() : new AVR32ToStudio5CToolChainMapper();
        }

        public void ParseFileInfo() {
            XmlNodeList nodeList = ConfigNode.SelectNodes(FileInfoNode);
            if (nodeList != null) {
                foreach (XmlNode fileinfo in nodeList) {
                    // Options are gathered and mapped before the attributes check below, so a
                    // fileInfo with no attributes is processed and then discarded.
                    var toolchainItemProperties = ConvertCompilerToolChainDataToToolChainProperty(fileinfo);
                    
                    var dictionaryToolChainOptions = MapToolChainPropertiesFromAvr32ToAvrStudio5(toolchainItemProperties);

                    //If attributes are present
                    if (fileinfo.Attributes != null) {
                        var fileName = fileinfo.Attributes[Name].Value;
                        
                        // Get the flags as done on project level.
                        var fileLevelCompilerValues = AVR32ToAVRStudio5ToolChainGenerator.ConvertToolChainPropertyToCompilerFlags(dictionaryToolChainOptions, CProject.IsCppProject, fileName);
                        
                        PopulateFileOption(fileinfo, fileLevelCompilerValues);
                    }
                }
            }
        }

        private Dictionary<string, AVR32ToolChainItemProperty> MapToolChainPropertiesFromAvr32ToAvrStudio5(IEnumerable<AVR32ToolChainItemProperty> toolchainProperties) {
            Dictionary<string, AVR32ToolChainItemProperty> avrStudio5ToolchainProperties = new Dictionary<string, AVR32ToolChainItemProperty>();
            foreach (AVR32ToolChainItemProperty avr32ToolchainData in toolchainProperties) {
                // Options whose superClass has no Studio 5 id are dropped.
                var avrStudio5ToolChainId = _avr32To5ToolchainMapper.GetAVRStudio5ToolChainID(avr32ToolchainData.SuperClass);
                if (!string.IsNullOrEmpty(avrStudio5ToolChainId)) {
                    // Dictionary.Add throws ArgumentException if two options map to the same
                    // Studio 5 id within one fileInfo.
                    avrStudio5ToolchainProperties.Add(avrStudio5ToolChainId, avr32ToolchainData);
                }
            }

            return avrStudio5ToolchainProperties;
        }

        //Converts Toolchain Data to Toolchain Property and returns it
        private IEnumerable<AVR32ToolChainItemProperty> ConvertCompilerToolChainDataToToolChainProperty(XmlNode fileinfo) {
            var toolchainProperties = new List<AVR32ToolChainItemProperty>();
            XmlNodeList nodeList = fileinfo.SelectNodes(Tool);
            if (nodeList != null) {
                foreach (XmlNode node in nodeList) {
                    // Only compiler options are of concern
                    if (node.Attributes == null) {
                        continue;
                    }

                    var nodeNameAttribute = node.Attributes[Name];
                    if (nodeNameAttribute == null || nodeNameAttribute.Value == null) {
                        continue;
                    }

                    var name = nodeNameAttribute.Value;
                    // Only the tool whose name matches the project language's compiler
                    // contributes; linker or other tool entries are skipped.
                    if (!CanParseAttribute(name)) {
                        continue;
                    }

                    XmlNodeList innerNodeList = node.SelectNodes(Option);
                    if (innerNodeList != null) {
                        foreach (XmlNode innernode in innerNodeList) {
                              // Parse returns null for options it cannot turn into a property, and
                              // those are left out.
                              var toolOption = AVR32StudioToolOptionParser.Parse(innernode, OutputFolder, CProject);
                              if (toolOption != null) {
                                  toolchainProperties.Add(toolOption);
                              }
                        }
                    }
                }
            }

            return toolchainProperties;
        }

        private bool CanParseAttribute(string name) {
            if (CProject.IsCppProject) {
                // Comparison ignores case; a C++ project takes only C++ compiler entries, a C
                // project only C compiler entries, under either naming.
                return name.Equals(CCCompilerAttributeName, StringComparison.OrdinalIgnoreCase) ||
                       name.Equals(CCCompilerAttributeNameV1, StringComparison.OrdinalIgnoreCase);
            }

            return name.Equals(CCompilerAttributeNameV1, StringComparison.OrdinalIgnoreCase) ||
                   name.Equals(CCompilerAttributeName, StringComparison.OrdinalIgnoreCase);
        }

        private void PopulateFileOption(XmlNode fileinfo, string compilerFlag) {
            if (fileinfo.Attributes == null) {
                return;
            }

            // Without a resourcePath no FileOption is created, even though flags were already
            // computed.
            var node = fileinfo.Attributes[FileNameWithPath];
            if (node == null) {
                return;
            }

            var fileName = node.Value;
            if (fileName == null) {
                return;
            }
           
            // The lookup uses exact, case-sensitive string equality against Item1.
            var linkedFileFullName = If_it__is_a_Linked_File_Then_Return_Full_Path(fileName);
            if (linkedFileFullName != null) {
                fileName = linkedFileFullName;
            }

            var fileOption = new FileOption {
                FileName = fileName,
                CompilerOption = compilerFlag
            };

            // Replace all debug flags below -g3 with -g in Assembler source file
            var fileExtension = System.IO.Path.GetExtension(fileOption.FileName);
            // The extension test ignores case, so ".s" files match as well as ".S".
            if (fileExtension != null &&
                fileExtension.Equals(".S", StringComparison.OrdinalIgnoreCase)) {
                Regex re = new Regex("-g[1-3]");
                // Example: "-O2 -g3 -Wall" becomes "-O2 -g -Wall"; "-g1" and "-g2" are reduced the
                // same way.
                fileOption.CompilerOption = re.Replace(fileOption.CompilerOption, "-g");
            }

            FileOptions.Add(fileOption);
        }

        private string If_it__is_a_Linked_File_Then_Return_Full_Path(string fileName) {
            // Returns the first matching full path, or null when the file is not linked.
            return (from linkedFile in LinkedFiles
                    where linkedFile.Item1 == fileName
                    select linkedFile.Item2)
                    .FirstOrDefault();
        }
    }
}
