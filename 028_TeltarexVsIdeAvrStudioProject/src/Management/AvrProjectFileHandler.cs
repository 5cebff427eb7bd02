namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.IO;
    using System.Xml.XPath;

    /// <summary>
    /// Responsible for making changes to projectDom
    /// </summary>
    internal class AvrProjectFileHandler
    {
        #region Private Fields

        // Document that holds the project file.
        private readonly XmlDocument projectDom = new XmlDocument();

        // Manager used to qualify XML document
        private XmlNamespaceManager namespaceManager;

        // Node names referenced in the project file.
        private const string ProjectNodeName = "Project";
        private const string ProjectGuidTagName = "ProjectGuid";
        private const string PropertyGroupTagName = "PropertyGroup";
        private const string DefaultNamespacePrefix = "vsproj";
        private const string ItemGroupTagName = "ItemGroup";
        private const string ToolChainTagName = "ToolchainSettings";
        private const string LinkTagName = "Link";
        private const string ContentTagName = "Content";
        private const string CompileTagName = "Compile";
        private const string NoneTagName = "None";
        private const string IncludeAttributeName = "Include";
        private const string SubTypeTagName = "SubType";
        private const string SubTypeValue = "compile";
        private const string FolderTag = "Folder";

        // Tag names and atrribute names referenced in the project file
        private const string ToolName = "avrtool";
        private const string DeviceName = "avrdevice";
        private const string DeviceSeriesName = "avrdeviceseries";
        private const string OutputFileName = "OutputFileName";
        private const string OutputFileExtension = "OutputFileExtension";
        private const string OutputType = "OutputType";
        private const string ShowMapFile = "ShowMapFile";
        private const string ShowListFile = "ShowListFile";
        private const string WrapRelativeJump = "WrapRelativeJump";
        private const string UnsupportedInstructions = "UnsupportedInstructions";
        private const string EntryFile = "EntryFile";
        private const string AdditionalParamaters = "AdditionalParamaters";
        private const string AdditionalIncludePath = "AdditionalIncludePath";
        private const string PreCommand = "PreCommand";
        private const string PostCommand = "PostCommand";

        //Language
        private const string Language = "Language";

        #endregion Private Fields

        #region Constructors

        internal AvrProjectFileHandler(string projectXml)
        {
            LoadXml(projectXml);
        }

        #endregion

        #region Internal methods

        internal string GetProjectXml()
        {
            return this.projectDom.InnerXml;
        }

        internal XmlNode GetProjectGuidNode()
        {
            string projectGuidXpath = GenerateAbsolutePath(PropertyGroupTagName, ProjectGuidTagName);
            return this.projectDom.SelectSingleNode(projectGuidXpath, this.namespaceManager);
        }

        internal IEnumerable<string> GetItemNames()
        {
            // Lets GenerateAbsolutePath prefix "Compile"; this gives
            // vsproj:Project/vsproj:ItemGroup/vsproj:Compile/@Include.
            var xpath = new[] { ItemGroupTagName, "Compile/@Include" };
            return GetValues(xpath);
        }

        internal void LoadXml(string projectXml)
        {
            this.projectDom.LoadXml(projectXml);
            // An empty document leaves the namespace manager as it was before. For the first load
            // it stays null.
            if (this.projectDom.DocumentElement != null)
            {
                this.namespaceManager = new XmlNamespaceManager(this.projectDom.NameTable);
                // Every lookup maps the prefix to the root's namespace URI. It may be empty, in
                // which case the prefix matches unqualified elements.
                this.namespaceManager.AddNamespace(DefaultNamespacePrefix, this.projectDom.DocumentElement.NamespaceURI);
            }
        }
        internal void AppendNode(XmlNode node)
        {
            // Throws if the document has no root element.
            this.projectDom.DocumentElement.AppendChild(node);
        }


        internal XmlNode CreateItemGroupNode()
        {
            return CreateElement(ItemGroupTagName);
        }

        internal XmlNode CreateFolderNode(string folderPath)
        {
            XmlNode xmlNode = CreateElement(FolderTag);
            XmlAttribute xmlAttr = CreateAttribute(IncludeAttributeName, folderPath);
            xmlNode.Attributes.Append(xmlAttr);
            return xmlNode;
        }

        internal XmlNode CreateCompileNode(string filePath)
        {
            XmlNode xmlNode = CreateElement(CompileTagName);
            XmlAttribute xmlAttr = CreateAttribute(IncludeAttributeName, filePath);
            xmlNode.Attributes.Append(xmlAttr);

            XmlNode subTypeNode = CreateElement(SubTypeTagName);
            subTypeNode.InnerText = SubTypeValue;

            xmlNode.AppendChild(subTypeNode);
            return xmlNode;
        }

        /// <summary>
        /// Builds a None item; its structure matches the FileNode overload of CreateCompileNode.
        /// </summary>
        internal XmlNode CreateNoneNode(FileNode fileNode)
        {
            XmlNode xmlNode = CreateElement(NoneTagName);
            string filePath = GetFilePath(fileNode);

            XmlAttribute xmlAttr = CreateAttribute(IncludeAttributeName, filePath);
            // The Include attribute is created without a namespace. Only child elements take the
            // root namespace.
            xmlNode.Attributes.Append(xmlAttr);

            XmlNode subTypeNode = CreateElement(SubTypeTagName);
            subTypeNode.InnerText = SubTypeValue;

            xmlNode.AppendChild(subTypeNode);

            // Add metadata
            var metadata = GetMetadata(fileNode);
            // Metadata elements are appended after SubType, in dictionary order. A key that is not
            // a valid XML name makes CreateElement throw.
            if (metadata.Any())
            {
                foreach (var meta in metadata)
                {
                    var node = CreateElement(meta.Key);
                    node.InnerText = meta.Value;
                    xmlNode.AppendChild(node);
                }
            }

            return xmlNode;
        }

        internal XmlNode CreateCompileNode(FileNode fileNode)
        {
            XmlNode xmlNode = CreateElement(CompileTagName);
            string filePath = GetFilePath(fileNode);

            XmlAttribute xmlAttr = CreateAttribute(IncludeAttributeName, filePath);
            xmlNode.Attributes.Append(xmlAttr);

            XmlNode subTypeNode = CreateElement(SubTypeTagName);
            subTypeNode.InnerText = SubTypeValue;

            xmlNode.AppendChild(subTypeNode);

            // Add metadata
            var metadata = GetMetadata(fileNode);
            if (metadata.Any())
            {
                foreach (var meta in metadata)
                {
                    var node = CreateElement(meta.Key);
                    node.InnerText = meta.Value;
                    xmlNode.AppendChild(node);
                }
            }

            return xmlNode;
        }

        private string GetFilePath(FileNode fileNode)
        {
            // Linked files use LinkPath for Include and record Path as Link metadata, so the two
            // paths end up in different places in the item.
            if (!fileNode.IsLink)
            {
                return fileNode.Path;
            }

            return fileNode.LinkPath;
        }

        private IDictionary<string, string> GetMetadata(FileNode fileNode)
        {
            // The metadata is copied so that adding Link does not change the FileNode's own
            // dictionary.
            var result = fileNode.FileMetadata != null
                             ? new Dictionary<string, string>(fileNode.FileMetadata)
                             : new Dictionary<string, string>();

            if (fileNode.IsLink)
            {
                AddLinkMetadata(fileNode, result);
            }

            return result;
        }

        private void AddLinkMetadata(FileNode fileNode, Dictionary<string, string> metadata)
        {
            // Overwrites any Link entry already in the file metadata.
            metadata[LinkTagName] = fileNode.Path;
        }



        internal void SetToolChainInfo(string xml)
        {
            // Only the first top-level PropertyGroup that holds ToolchainSettings is changed.
            XmlNode toolchainNode = this.projectDom.SelectSingleNode(GenerateAbsolutePath(PropertyGroupTagName, ToolChainTagName), this.namespaceManager);
            if (toolchainNode == null)
            {
                throw new InvalidOperationException("ToolchainSettings node not present in project file.");
            }

            // Setting InnerXml parses the string, so it must be a well-formed fragment.
            toolchainNode.InnerXml = xml;
        }

        internal void DeleteItemGroups()
        {
            XmlNodeList filteredNodes = this.projectDom.SelectNodes(GenerateAbsolutePath(ItemGroupTagName), this.namespaceManager);
            if (filteredNodes == null)
            {
                return;
            }

            // Materializing the list first keeps removals from disturbing the node list while it
            // is being walked.
            foreach (XmlNode node in filteredNodes.Cast<XmlNode>().ToList())
            {
                if (node.ParentNode != null)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
        }

        /// <summary>
        /// Sets the Project property to the given value
        /// </summary>
        /// <param name="nodeName">Name of property to be set</param>
        /// <param name="nodeValue">New value of the property</param>
        internal void SetPropertyValue(string nodeName, string nodeValue)
        {
            // Only the first matching node among top-level PropertyGroups is set. When the
            // property is absent nothing is created and nothing is reported.
            XmlNode node = GetNode(PropertyGroupTagName, nodeName);
            if (node != null)
            {
                node.InnerText = nodeValue;
            }
        }

        /// <summary>
        /// Sets debugger tool name in project file
        /// </summary>
        /// <param name="nodeValue">Name of debugger tool to be set in project file</param>
        internal void SetToolName(string nodeValue)
        {
            SetPropertyValue(ToolName, nodeValue);
        }

        /// <summary>
        /// Sets device name in project file
        /// </summary>
        /// <param name="nodeValue">Name of device to be set in project file</param>
        internal void SetDeviceName(string nodeValue)
        {
            SetPropertyValue(DeviceName, nodeValue);
        }

        /// <summary>
        /// Sets output name in project file
        /// </summary>
        /// <param name="nodeValue">Output file name to be set in project file</param>
        internal void SetOutputFileName(string nodeValue)
        {
            // Splits the value into name and extension; for example "main.hex" stores "main" and
            // ".hex". Each part is only written if its node already exists.
            SetPropertyValue(OutputFileName, Path.GetFileNameWithoutExtension(nodeValue));
            SetPropertyValue(OutputFileExtension, Path.GetExtension(nodeValue));
        }

        /// <summary>
        /// Sets output type in project file
        /// </summary>
        /// <param name="nodeValue">Output type to be set in project file</param>
        internal void SetOutputType(string nodeValue)
        {
            SetPropertyValue(OutputType, nodeValue);
        }

        /// <summary>
        /// Sets show map file option in project file
        /// </summary>
        /// <param name="nodeValue">Show map file option to be set in proj file</param>
        internal void SetShowMapFile(string nodeValue)
        {
            SetPropertyValue(ShowMapFile, nodeValue);
        }

        /// <summary>
        /// Sets show list file option in project file
        /// </summary>
        /// <param name="nodeValue">Show list file option to be set in proj file</param>
        internal void SetShowListFile(string nodeValue)
        {
            SetPropertyValue(ShowListFile, nodeValue);
        }

        /// <summary>
        /// Sets wrap relative jump option in project file
        /// </summary>
        /// <param name="nodeValue">Wrap relative jump option to be set in proj file</param>
        internal void SetWrapRelativeJump(string nodeValue)
        {
            SetPropertyValue(WrapRelativeJump, nodeValue);
        }

        /// <summary>
        /// Sets unsupported instructions option in project file
        /// </summary>
        /// <param name="nodeValue">Unsupported instruction option to be set in proj file</param>
        internal void SetUnsupportedInstructions(string nodeValue)
        {
            SetPropertyValue(UnsupportedInstructions, nodeValue);
        }

        /// <summary>
        /// Sets entry file option in project file
        /// </summary>
        /// <param name="nodeValue">Entry file option to be set in proj file</param>
        internal void SetEntryFile(string nodeValue)
        {
            SetPropertyValue(EntryFile, nodeValue);
        }

        /// <summary>
        /// Sets additional paramaters option in project file
        /// </summary>
        /// <param name="nodeValue">Additional paramaters option to be set in proj file</param>
        internal void SetAdditionalParamaters(string nodeValue)
        {
            SetPropertyValue(AdditionalParamaters, nodeValue);
        }

        /// <summary>
        /// Sets include path inpust in project file
        /// </summary>
        /// <param name="nodeValue">Include paths option to be set in proj file</param>
        internal void SetAdditionalIncludePath(string nodeValue)
        {
            SetPropertyValue(AdditionalIncludePath, nodeValue);
        }

        /// <summary>
        /// Sets the pre command to be executed before building a project
        /// </summary>
        /// <param name="nodeValue">Pre command</param>
        internal void SetPreCommand(string nodeValue)
        {
            SetPropertyValue(PreCommand, nodeValue);
        }

        /// <summary>
        /// Sets the post command to be executed after building a project
        /// </summary>
        /// <param name="nodeValue">Post command</param>
        internal void SetPostCommand(string nodeValue)
        {
            SetPropertyValue(PostCommand, nodeValue);
        }

        internal void Save(TextWriter textWriter)
        {
            this.projectDom.Save(textWriter);
        }

        /// <summary>
        /// Creates a new element of the given tag name
        /// </summary>
        /// <param name="tagName">Kind of element needed</param>
        /// <returns>Newly created element</returns>
        internal XmlNode CreateElement(string tagName)
        {
            // New elements share the root's namespace and have no prefix. Without that they would
            // serialize with xmlns="" and fall outside the vsproj queries.
            return this.projectDom.CreateElement("", tagName, this.projectDom.DocumentElement.NamespaceURI);
        }

        /// <summary>
        /// Creates a new attribute with the given name and the given value
        /// </summary>
        /// <param name="name">Name of the attribute</param>
        /// <param name="value">Value of the attribute</param>
        /// <returns>Newly created attribute</returns>
        internal XmlAttribute CreateAttribute(string name, string value)
        {
            XmlAttribute xmlAttribute = this.projectDom.CreateAttribute(name);
            xmlAttribute.Value = value;
            return xmlAttribute;
        }

        internal string GetValue(params string[] xPathRelativeToProject)
        {
            var node = GetNode(xPathRelativeToProject);
            if (node == null)
            {
                // A missing node and an empty node both return an empty string.
                return String.Empty;
            }

            return node.InnerText;
        }

        private XmlNode GetNode(params string[] xPathRelativeToProject)
        {
            string binDebugOutputFileXpath = GenerateAbsolutePath(xPathRelativeToProject);
            return this.projectDom.SelectSingleNode(binDebugOutputFileXpath, this.namespaceManager);
        }

        internal IEnumerable<string> GetValues(params string[] xPathRelativeToProject)
        {
            string binDebugOutputFileXpath = GenerateAbsolutePath(xPathRelativeToProject);
            XmlNodeList nodes = this.projectDom.SelectNodes(binDebugOutputFileXpath, this.namespaceManager);

            if (nodes == null)
            {
                return Enumerable.Empty<string>();
            }

            // Deferred: nodes are read when the result is enumerated, not when this method
            // returns.
            return nodes.Cast<XmlNode>().Select(node => node.InnerText);
        }

        internal void SetDeviceSeries(string deviceSeriesValue)
        {
          SetPropertyValue(DeviceSeriesName, deviceSeriesValue);
        }

        /// <summary>
        /// Setting the language used in the project, to be used when opening old projects
        /// </summary>
        /// <param name="language">Language to store</param>
        internal void SetLanguage(string language)
        {
            // Null or empty values are skipped, so the template's Language value is kept.
            if (!string.IsNullOrEmpty(language))
            {
                SetPropertyValue(Language, language);
            }
        }

        private static string GenerateAbsolutePath(params string[] projectRelativePathParts)
        {
            // Every part gets the prefix, including parts that contain "/" or "@". For example
            // "Compile/@Include" becomes "vsproj:Compile/@Include", which still works because the
            // prefix only attaches to the first step.
            var qns = projectRelativePathParts.Select(part => String.Format("{0}:{1}", DefaultNamespacePrefix, part));
            var projectRelativePath = String.Join("/", qns);
            return String.Format("{0}:{1}/{2}", DefaultNamespacePrefix, ProjectNodeName, projectRelativePath);
        }

        #endregion
    }
}
