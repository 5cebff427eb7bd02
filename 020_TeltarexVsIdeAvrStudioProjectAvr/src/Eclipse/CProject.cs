/*
 * Reads an Eclipse CDT .cproject file from a project folder and turns each cdtBuildSystem
 * configuration in it into a ManagedBuildConfiguration. The constructor loads the XML into dom
 * once. GetConfigurations then builds, for each configuration node, four things: a source tree
 * scanned from disk, a C or C++ tool chain model, artifact info and per-file tool settings.
 * Exclusions from sourceEntries, a default folder list and an extension/folder blacklist prune the
 * tree, and the owning EclipseProject's linked resources are appended as link nodes. Malformed XML
 * is reported by flagging the EclipseProject as invalid, not by throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32;
using Teltarex.VsIde.AvrStudio.Project.Management;
using ProjectImport.Core.Framework;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse
{
    public class CProject
    {
        #region Members

        /// <summary>
        /// Owning .project model; it supplies the C++ flag and the linked files, and receives the
        /// invalid-project flags set by the constructor.
        /// </summary>
        private EclipseProject Project;
        private const string projectFileName = ".cproject";
        private readonly string projectDirectory;

        /// <summary>
        /// Both paths select through every cconfiguration; storageModuleXPath is read only by
        /// CheckSupportedVersion, which takes the first match.
        /// </summary>
        private const string storageModuleXPath = "cproject/storageModule/cconfiguration" + "/storageModule[@moduleId='cdtBuildSystem']";
        private const string configurationXPath = "cproject/storageModule/cconfiguration" + "/storageModule[@moduleId='cdtBuildSystem']/configuration";


        // constants
        private const string configurationNameAttributeName = "name";
        public ConversionSettings ConversionSettings
        { get; set; }

        public bool IsCppProject
        {
            get
            {
                return this.Project.ProjectInformation.IsCppProject;
            }
        }


        /// <summary>
        /// Stays empty if the file is not well-formed XML, so later XPath queries on it find
        /// nothing.
        /// </summary>
        readonly XmlDocument dom = new XmlDocument();

        /// <summary>
        /// Seed of every exclusion list; exclusions are compared against project-relative paths, so
        /// these names match only top-level folders.
        /// </summary>
        private List<string> defaultExcludeList = new List<string>() { "Debug", "Release", "UC3 Software Framework" };

        /// <summary>
        /// Checked against file extensions and against bare folder names, not paths, so a folder
        /// named '.svn' is skipped at any depth, as is any file ending in '.o'.
        /// </summary>
        private List<string> blackListedExtnAndFolders = new List<string>()
            { ".elf",".avrgccproj", ".cproj", ".cppproj", ".o", ".project", ".atsln",".avrsln",".atsuo",".avrsuo", ".svn",".cproject",".settings",".framework",".project",".metadata"};

        #endregion

        public CProject(string projectDirectory, EclipseProject project, ConversionSettings conversionSettings)
        {
            this.Project = project;
            this.ConversionSettings = conversionSettings;
            this.projectDirectory = projectDirectory;
            // The file must exist: a missing .cproject throws here, unlike malformed XML, which is
            // caught below.
            using (var reader = new StreamReader(Path.Combine(projectDirectory, projectFileName)))
            {
                var xmlContents = reader.ReadToEnd();

                try
                {
                    this.dom.LoadXml(xmlContents);
                }
                catch (XmlException)
                {
                    // Works in place because ProjectInformation is a public field of struct type;
                    // through a property this would change only a copy.
                    project.ProjectInformation.IsInvalidProject = true;
                    project.ProjectInformation.InvalidProjectReason = "Invalid .CProject File";
                }
            }
        }

        public static bool IsProjectDirectory(DirectoryInfo dirInfo)
        {
            try
            {
                // Only tests that an entry named .cproject exists; any I/O or access exception
                // counts as not a project.
                return dirInfo.EnumerateFileSystemInfos(projectFileName).Any();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IEnumerable<ManagedBuildConfiguration> GetConfigurations()
        {
            // Lazy: configurations are built when the result is enumerated, and rebuilt, disk
            // scans included, on every enumeration.
            return dom.SelectNodes(configurationXPath).Cast<XmlNode>().Select((configNode) =>
            {
                return CreateManagedBuildConfiguration(configNode);
            });
        }

        private ManagedBuildConfiguration CreateManagedBuildConfiguration(XmlNode configNode)
        {
            // Reads the version of the first cdtBuildSystem module in the document, not of this
            // configuration, so all configurations get the same answer.
            var isSupportedCProject = this.CheckSupportedVersion();
            var configName = configNode.Attributes[configurationNameAttributeName].Value;
            var sourceTree = this.BuildSourceTree(configNode);
            var toolchainInfo = this.ParseToolChainInfo(configNode, configName);
            // toolchainInfo is null when the configuration has no parent attribute, and no
            // archiver tool is passed then.
            var artifactInfo = this.ParseArtifactInfo(configNode, toolchainInfo != null ? toolchainInfo.ArchiverToolInfo : null);
            var fileLevelToolChainInfo = ParseFileLevelToolChainInfo(configNode);

            return new ManagedBuildConfiguration(sourceTree)
            {
                Name = configName,
                ArtifactInfo = artifactInfo,
                ToolChainInfo = toolchainInfo,
                FileLevelToolChainInfo = fileLevelToolChainInfo,
                IsSupportedVersion = isSupportedCProject,
            };
        }

        private ManagedFileLevelToolChainInfo ParseFileLevelToolChainInfo(XmlNode configNode)
        {
            // Only the build location (Item1) is used; the folder name in Item2 is ignored here.
            Tuple<string, string> outputDetails= this.GetOutputAndBuildFolder(configNode);
            ManagedFileLevelToolChainInfo fileLevelToolChainInfo = new ManagedFileLevelToolChainInfo(configNode, this, outputDetails.Item1, Project.LinkedFiles);
            fileLevelToolChainInfo.ParseFileInfo();
            return fileLevelToolChainInfo;
        }

        private ManagedToolChainInfo ParseToolChainInfo(XmlNode configNode, string configName)
        {
            const string superClassAttributeName = "parent";
            var parentNodeAttribute = configNode.Attributes[superClassAttributeName];

            if (parentNodeAttribute != null)
            {
                var outputInfo = this.GetOutputAndBuildFolder(configNode);
                var superClassValue = parentNodeAttribute.Value.ToString();
                // Keeps the text after the last dot, e.g. 'a.b.Debug' becomes 'Debug'; a value
                // without dots stays whole, since LastIndexOf returns -1 and Substring(0) copies
                // all.
                superClassValue = superClassValue.Substring(superClassValue.LastIndexOf(".") + 1);
                ManagedToolChainInfo toolchainInfo;

                // The C++ choice comes from the .project natures via EclipseProject, not from this
                // file.
                if (!this.IsCppProject)
                {
                    toolchainInfo = new ManagedCToolChainInfo(configNode, superClassValue, this, outputInfo.Item1);
                }
                else
                {
                    toolchainInfo = new ManagedCppToolChainInfo(configNode, superClassValue, this, outputInfo.Item1);
                }
                // Must run before the result is returned, because it fills ArchiverToolInfo, which
                // ParseArtifactInfo then receives.
                toolchainInfo.ParseInformation();
                return (toolchainInfo);
                
            }

            return null;
        }

        private ManagedArtifactInfo ParseArtifactInfo(XmlNode configNode, ManagedToolInfo CArchiverToolInfo)
        {
            ManagedArtifactInfo artifactInfo = new ManagedArtifactInfo(configNode, CArchiverToolInfo, projectDirectory);
            artifactInfo.ParseArtifactInfo();
            return artifactInfo;
        }

        private SourceTree BuildSourceTree(XmlNode configNode)
        {
            // Exclusions are gathered before the scan so that excluded folders are never descended
            // into.
            List<string> excludedFiles = this.GetExcludedFileInfo(configNode);

            return new SourceTree(GetSourceNodesForFolderInfos(configNode, excludedFiles));
        }

        private List<string> GetExcludedFileInfo(XmlNode configNode)
        {
            var sep = new[] { '|' };
            // Copies the defaults so that additions for one configuration do not leak into the
            // shared list.
            var excludedFiles = new List<string>(this.defaultExcludeList);
            var sourceEntries = configNode.SelectNodes("sourceEntries/entry");

            // Add the exclude folder names
            if (sourceEntries.Count != 0)
            {
                foreach (XmlNode entryNode in sourceEntries)
                {
                    // An entry named 'src' becomes the prefix 'src/', so excluding 'a.c|lib' adds
                    // 'src/a.c' and 'src/lib'; an empty name, the project root, adds 'a.c' and
                    // 'lib' unprefixed.
                    var name = entryNode.Attributes[configurationNameAttributeName].Value.ToString();
                    name = name != string.Empty ? name + "/" : name;

                    if (entryNode.Attributes["excluding"] != null)
                    {
                        var excludingValue = entryNode.Attributes["excluding"].Value.ToString();

                        if (!string.IsNullOrEmpty(excludingValue))
                        {
                            foreach (var excludeName in excludingValue.Split(sep))
                            {
                                excludedFiles.Add(name + excludeName);
                            }
                        }
                    }
                }
            }

            // The configuration's own name is excluded as well, so a root folder of that name is
            // skipped; the value is empty if the attribute is missing.
            var configurationName = this.GetAttributeValue(configNode, configurationNameAttributeName);
            excludedFiles.Add(configurationName);
            return excludedFiles;
        }

        private IEnumerable<SourceNode> GetSourceNodesForFolderInfos(XmlNode configNode, List<string> excludedFiles)
        {
            var folderInfoList = configNode.SelectNodes("folderInfo");

            if (folderInfoList == null)
            {
                return Enumerable.Empty<SourceNode>();
            }

            // The scan root comes from the first folderInfo's resourcePath; the method returns
            // during the first iteration.
            foreach (XmlNode node in folderInfoList.Cast<XmlNode>())
            {
                string path = this.GetPath(node);
                // An empty or missing resourcePath makes Path.Combine return projectDirectory
                // itself, so the whole project is scanned.
                var nodes = this.GetSourceNodes(Path.Combine(this.projectDirectory, path), excludedFiles);
                // Links are appended at the top level after the disk nodes, whichever folder was
                // scanned.
                var linkNodes = GetLinkNodes(excludedFiles);
                return nodes.Concat(linkNodes);
            }

            return Enumerable.Empty<SourceNode>();
        }

        private IEnumerable<SourceNode> GetLinkNodes(List<string> excludedFiles)
        {
            if (Project.LinkedFiles.Count() > 0)
            {
                foreach (var link in Project.LinkedFiles)
                {
                    // A link is dropped only when its link name (Item1) exactly equals an
                    // exclusion entry; Item2 carries its target location.
                    if (!excludedFiles.Contains(link.Item1))
                    {
                        FileNode fileNode = new FileNode(link.Item1);
                        fileNode.IsLink = true;
                        fileNode.LinkPath = link.Item2;
                        yield return fileNode;
                    }
                }
            }
        }

        private string GetPath(XmlNode node)
        {
            GetAttributeValue(node, configurationNameAttributeName);
            var path = GetAttributeValue(node, "resourcePath");
            return path;
        }

        private IEnumerable<SourceNode> GetSourceNodes(string fullPath, List<string> excludedFiles)
        {                     
            // Files come before subfolders, and recursion is lazy: a folder's children are scanned
            // only when its FolderNode's nodes are enumerated.
            foreach (var file in Directory.EnumerateFiles(fullPath))
            {
                var extn=Path.GetExtension(file);
                // The result is URI-style, with forward slashes, so it compares with the
                // sourceEntries exclusions. Uri escaping is removed so names containing spaces or
                // special characters still match.
                var relativeFilePath = Uri.UnescapeDataString(GetRelativePath(file, this.projectDirectory + "\\"));                
                if (!excludedFiles.Contains(relativeFilePath) && !blackListedExtnAndFolders.Contains(extn))
                {
                    yield return new FileNode(file);
                }
            }

            foreach (var folder in Directory.EnumerateDirectories(fullPath))
            {
                // The blacklist is matched against the folder's bare name, the exclusions against
                // its relative path.
                var directoryName = new DirectoryInfo(folder).Name;        
                // No trailing slash is added, so a folder exclusion matches only when written
                // without one, e.g. 'src/lib'.
                var relativeFolderPath = Uri.UnescapeDataString(GetRelativePath(folder, this.projectDirectory + "\\"));
                if (!excludedFiles.Contains(relativeFolderPath) && !blackListedExtnAndFolders.Contains(directoryName))
                {
                    var nodes = this.GetSourceNodes(folder, excludedFiles);
                    yield return new FolderNode(folder, nodes);
                }
            }
        }

        /// <summary>
        /// Returns an empty string, not null, when the node has no attributes or lacks this one.
        /// </summary>
        private string GetAttributeValue(XmlNode node, string attributeName)
        {
            string value = string.Empty;

            if (node.Attributes != null)
            {
                var nameAttribute = node.Attributes[attributeName];

                if (nameAttribute != null)
                {
                    value = nameAttribute.Value;
                }
            }

            return value;
        }

        /// <summary>
        /// startPath needs a trailing separator so that Uri treats it as a folder; callers append a
        /// backslash. Example: C:\ws\proj\src\my file.c against C:\ws\proj\ gives
        /// 'src/my%20file.c', which callers unescape.
        /// </summary>
        public static string GetRelativePath(string filePath, string startPath)    
        {
            Uri pathUri = new Uri(filePath);
            Uri folderUri = new Uri(startPath);
            return folderUri.MakeRelativeUri(pathUri).ToString();
        }

        public bool CheckSupportedVersion()
        {
            // Only a version attribute equal to '4.0.0' counts as supported; any other string,
            // '4.0' included, does not.
            if (dom.SelectSingleNode(storageModuleXPath).Attributes["version"].Value.CompareTo("4.0.0") == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Item1 is the resolved build location, Item2 its last path segment; both stay empty when
        /// the builder has no buildPath.
        /// </summary>
        private Tuple<string,string> GetOutputAndBuildFolder(XmlNode configNode)
        {
            string buildLocation = string.Empty;
            string buildFolderName = string.Empty;
            XmlNode toolChainNode = configNode.SelectSingleNode("folderInfo/toolChain/builder");
            if (toolChainNode != null && toolChainNode.Attributes["buildPath"] != null)
            {
                string buildPath = toolChainNode.Attributes["buildPath"].Value.ToString();
                // Example: '${workspace_loc:/proj/Debug}' becomes 'proj/Debug', giving the
                // location ProjectPath + '\..\proj\Debug' and the folder name 'Debug'.
                buildPath = buildPath.Replace("${workspace_loc:/", "");
                buildPath = buildPath.Replace("}", "");
                // Without ConversionSettings the location stays empty, though the folder name is
                // still filled.
                if (ConversionSettings != null)
                {
                    buildLocation = ConversionSettings.ProjectPath + "\\..\\" + buildPath.Replace("/", "\\");
                }
                buildFolderName = buildPath.Substring(buildPath.LastIndexOf("/") + 1);
            }

            return new Tuple<string, string>(buildLocation, buildFolderName);
        }
    }
}
