namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.IO;
    using System.Security;
    using System.Xml;

    /// <summary>
    /// Wraps one project XML document built from a template. All edits go through the file handler,
    /// and Save assigns a new GUID every time it runs.
    /// </summary>
    public class AvrProject
    {
        #region Declarations

        private readonly AvrProjectFileHandler _projectFileHandler;

        #endregion

        #region Properties

        public string Name { get; set; }

        public string Extension { get; set; }

        /// <summary>
        /// Stays null until Save runs on a template that has a ProjectGuid node.
        /// </summary>
        public string ID { get; private set; }

        #endregion 

        public AvrProject(string projectXml)
        {
            // Throws XmlException if projectXml is not well-formed XML.
            _projectFileHandler = new AvrProjectFileHandler(projectXml);
        }

        /// <summary>
        /// Sets the Project property to the given value
        /// </summary>
        /// <param name="nodeName">Name of property to be set</param>
        /// <param name="nodeValue">New value of the property</param>
        public void SetPropertyValue(string nodeName, string nodeValue)
        {
            _projectFileHandler.SetPropertyValue(nodeName, nodeValue);
        }

        /// <summary>
        /// Sets device name in project file
        /// </summary>
        /// <param name="nodeValue">Name of device to be set in project file</param>
        public void SetDeviceName(string nodeValue)
        {
            _projectFileHandler.SetDeviceName(nodeValue);
        }

        /// <summary>
        /// Sets debugger tool name in project file
        /// </summary>
        /// <param name="nodeValue">Name of debugger tool to be set in project file</param>
        public void SetToolName(string nodeValue)
        {
            _projectFileHandler.SetToolName(nodeValue);
        }

        /// <summary>
        /// Sets output name in project file
        /// </summary>
        /// <param name="nodeValue">Output file name to be set in project file</param>
        public void SetOutputFileName(string nodeValue)
        {
            _projectFileHandler.SetOutputFileName(nodeValue);
        }

        /// <summary>
        /// Sets output type in project file
        /// </summary>
        /// <param name="nodeValue">Output type to be set in project file</param>
        public void SetOutputType(string nodeValue)
        {
            _projectFileHandler.SetOutputType(nodeValue);
        }

        /// <summary>
        /// Sets show map file option in project file
        /// </summary>
        /// <param name="nodeValue">Show map file option to be set in proj file</param>
        public void SetShowMapFile(string nodeValue)
        {
            _projectFileHandler.SetShowMapFile(nodeValue);
        }

        /// <summary>
        /// Sets show list file option in project file
        /// </summary>
        /// <param name="nodeValue">Show list file option to be set in proj file</param>
        public void SetShowListFile(string nodeValue)
        {
            _projectFileHandler.SetShowListFile(nodeValue);
        }

        /// <summary>
        /// Sets wrap relative jump option in project file
        /// </summary>
        /// <param name="nodeValue">Wrap relative jump option to be set in proj file</param>
        public void SetWrapRelativeJump(string nodeValue)
        {
            _projectFileHandler.SetWrapRelativeJump(nodeValue);
        }

        /// <summary>
        /// Sets unsupported instructions option in project file
        /// </summary>
        /// <param name="nodeValue">Unsupported instruction option to be set in proj file</param>
        public void SetUnsupportedInstructions(string nodeValue)
        {
            _projectFileHandler.SetUnsupportedInstructions(nodeValue);
        }

        /// <summary>
        /// Sets entry file option in project file
        /// </summary>
        /// <param name="nodeValue">Entry file option to be set in proj file</param>
        public void SetEntryFile(string nodeValue)
        {
            _projectFileHandler.SetEntryFile(nodeValue);
        }

        /// <summary>
        /// Sets additional paramaters option in project file
        /// </summary>
        /// <param name="nodeValue">Additional paramaters option to be set in proj file</param>
        public void SetAdditionalParamaters(string nodeValue)
        {
            _projectFileHandler.SetAdditionalParamaters(nodeValue);
        }

        /// <summary>
        /// Sets include path inpust in project file
        /// </summary>
        /// <param name="nodeValue">Include paths option to be set in proj file</param>
        public void SetAdditionalIncludePath(string nodeValue)
        {
            _projectFileHandler.SetAdditionalIncludePath(nodeValue);
        }

        /// <summary>
        /// Sets the pre command to be executed before building a project
        /// </summary>
        /// <param name="nodeValue">Pre command</param>
        public void SetPreCommand(string nodeValue)
        {
            _projectFileHandler.SetPreCommand(nodeValue);
        }

        /// <summary>
        /// Sets the post command to be executed after building a project
        /// </summary>
        /// <param name="nodeValue">Post command</param>
        public void SetPostCommand(string nodeValue)
        {
            _projectFileHandler.SetPostCommand(nodeValue);
        }

        /// <summary>
        /// Setting the language used in the project, to be used when opening old projects
        /// </summary>
        /// <param name="language">Language to store</param>
        public void SetLanguage(string language)
        {
            _projectFileHandler.SetLanguage(language);
        }


        /// <summary>
        /// Expand project file with replacing values.
        /// </summary>
        /// <remarks>
        /// It replaces each key of the template map with its XML-escaped value.
        /// </remarks>
        public void ExpandTemplateParameters(IDictionary<string, string> templateMap)
        {
            // Substitution works on the serialized XML text, not on nodes. A key can therefore
            // match inside tag names, attributes or text anywhere in the document.
            var xMLStringBuilder = new StringBuilder(_projectFileHandler.GetProjectXml());
            foreach (var templateNodeValue in templateMap)
            {
                var replace = templateNodeValue.Value;
                // Values are escaped so that characters such as "<" or "&" come out as entities
                // and the text still parses. Keys are used as given.
                replace = SecurityElement.Escape(replace);
                // Keys are applied in dictionary order, and later keys can match text that earlier
                // values inserted. A null value makes SecurityElement.Escape return null, and
                // Replace with null removes the key text.
                xMLStringBuilder.Replace(templateNodeValue.Key, replace);
            }

            // Reloading rebuilds the namespace manager. The result must still be well-formed XML,
            // or XmlException is thrown.
            _projectFileHandler.LoadXml(xMLStringBuilder.ToString());
        }

        public void SetSourceTree(SourceTree sourceTree)
        {
            // Clearing first makes the call replace the file list rather than add to it. It
            // removes every top-level ItemGroup, including ones from the template.
            ClearSourceElements();

            AddSourceElements(sourceTree);
        }

        public void SetToolChainInfo(string xml)
        {
            _projectFileHandler.SetToolChainInfo(xml);
        }

        #region Source Hierarchy

        /// <summary>
        /// Adds all source elements to the project file.
        /// </summary>
        private void AddSourceElements(SourceTree sourceTree)
        {
            // All source entries go into one new ItemGroup, which the visitor fills before it is
            // attached. An empty tree still appends an empty ItemGroup.
            XmlNode itemGroupNode = _projectFileHandler.CreateItemGroupNode();
            var visitor = new CompileNodeAdditionVisitor(itemGroupNode, _projectFileHandler);
            sourceTree.Accept(visitor);
            _projectFileHandler.AppendNode(itemGroupNode);
        }

        /// <summary>
        /// Delete all files nodes from the project file
        /// </summary>
        private void ClearSourceElements()
        {
            _projectFileHandler.DeleteItemGroups();
        }

        #endregion

        #region Member functions

        /// <summary>
        /// Save the project to a given file.
        /// </summary>
        public void Save(TextWriter textWriter)
        {
            // Runs before writing, so each saved copy of the same template gets its own GUID.
            // Saving twice gives two different identifiers.
            RegenerateProjectGuid();
            _projectFileHandler.Save(textWriter);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets all source files in current project.
        /// </summary>
        /// <returns>Return all the source files</returns>
        public IEnumerable<string> GetSourceFiles()
        {
            // Returns only Compile items directly under top-level ItemGroups. None and Folder
            // entries are not included.
            return _projectFileHandler.GetItemNames();
        }

        /// <summary>
        /// The parts are joined under the root Project element with the vsproj prefix. For example
        /// ("PropertyGroup", "OutputType") becomes
        /// vsproj:Project/vsproj:PropertyGroup/vsproj:OutputType.
        /// </summary>
        public string GetValue(params string[] projectRelativeXPath)
        {
            return _projectFileHandler.GetValue(projectRelativeXPath);
        }

        public void SetDeviceSeries(string deviceSeries)
        {
            _projectFileHandler.SetDeviceSeries(deviceSeries);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Regenerates the project's GUID and updates the project file and instance variable.
        /// </summary>
        private void RegenerateProjectGuid()
        {
            XmlNode projectGuidNode = _projectFileHandler.GetProjectGuidNode();
            // Templates without a ProjectGuid node are saved unchanged, and ID keeps its previous
            // value.
            if (projectGuidNode != null)
            {
                // Guid.ToString() with no format gives the "D" form, 32 hex digits in groups with
                // hyphens and no braces.
                string newGuid = Guid.NewGuid().ToString();
                projectGuidNode.InnerText = newGuid;
                this.ID = newGuid;
            }
        }

        #endregion
    }
}
