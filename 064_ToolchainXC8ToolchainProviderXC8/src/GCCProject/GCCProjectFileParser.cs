namespace Toolchain.XC8ToolchainProvider.XC8Common.GCCProject
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using ObvaFen.Extensibility.Toolchain;

    /// <summary>
    /// Represents a parser class that enables parsig a GCC project file
    /// </summary>
    public class GCCProjectFileParser : IGCCProjectFileParser
    {
        /// <summary>
        /// GCC project object
        /// </summary>
        private IGCCProject gccProject;

        private ProjectToolchainOptionProvider provider = new ProjectToolchainOptionProvider();


        /// <summary>
        /// Constructor
        /// </summary>
    public GCCProjectFileParser(string projectFile)
    {
    if (string.IsNullOrEmpty(projectFile))
    {
        // The argument text is passed as the message, not as the parameter name.
        throw new ArgumentException("projectFile");
    }

    if (!File.Exists(projectFile))
    {
        //// GCC Project File was not found.
        throw new FileNotFoundException("The specified project file does not exist or it has been moved. ");
    }

    try
    {
        // Parsing runs fully in the constructor, and any exception propagates unchanged to the
        // caller.
        this.parseAndSetGCCProjectContext(projectFile);
    }
    catch (Exception)
    {
        throw;
    }
    }


        /// <summary>
        /// Method to parse the project, to construct various collections from items in project file
        /// </summary>
        private void parseAndSetGCCProjectContext(string projectFile)
        {
            this.gccProject = new GCCProject(projectFile);

            //// Get root element
            XElement root = XDocument.Parse(File.ReadAllText(projectFile), LoadOptions.PreserveWhitespace).Root;

            //// First find and set all the properties in the project file
            this.setProjectProperties(root);

            //// Find the folder nodes and store it in GCC project object
            this.addFolderNodes(root);

            //// To get all the elements in project file include the path 
            this.addAllFiles(root);

            //// To parse configurations and tool chain properties in one configuraion
            this.addConfigurationsAndToolchainSettings(root);
        }

        /// <summary>
        /// Sets all properties in the project file to the GCCProject object
        /// </summary>
        /// <param name="root">project file root</param>
        private void setProjectProperties(XElement root)
        {
            // Only the first PropertyGroup is read for project properties. A missing group or
            // missing child throws a NullReferenceException, which aborts construction.
            XElement projectProperty = root.GetFirstElement(GCCParserConstants.PropertyGroupElementName);

            XElement currentProperty = projectProperty.GetFirstElement(GCCParserConstants.DeviceElementName);
            this.gccProject.DeviceName = currentProperty.Value;
     
            currentProperty = projectProperty.GetFirstElement(GCCParserConstants.OutputTypeElementName);
            this.gccProject.OutputType = currentProperty.Value;
    
            currentProperty = projectProperty.GetFirstElement(GCCParserConstants.ToolchainIdElement);
            this.gccProject.ToolChainName = currentProperty.Value;

            this.setProjectVersion(projectProperty);
        }

        /// <summary>
        /// Set the version of the project as read from the Project
        /// </summary>
        /// <param name="projectProperty"></param>
        private void setProjectVersion(XElement projectProperty)
        {
            Version version;

            // An unparsable version leaves ProjectVersion at 0.0.
            if (Version.TryParse(projectProperty.GetFirstElement(GCCParserConstants.ProjectVersionElementName).Value, out version))
            {
                this.gccProject.ProjectVersion = version;
            }
        }

        /// <summary>
        /// Adds the folder node in GCC project object
        /// </summary>
        /// <param name="root">Project file root element</param>
        private void addFolderNodes(XElement root)
        {
            //// Find all the item groups in the root element
            IEnumerable<XElement> itemGroups = root.GetElements(GCCParserConstants.ItemGroupElementName);

            //// Iterate for each item group
            foreach (XElement itemGroup in itemGroups)
            {
                //// Find the folder elements in item group
                IEnumerable<XElement> folderElements = itemGroup.GetElements(GCCParserConstants.FolderElementName);

                foreach (XElement folderElement in folderElements)
                {
                    //// Make sure folder element has attribute - "Include"
                    if (folderElement.HasAttributes)
                    {
                        //// Create a GCCFolderNode Object
                        GCCFolderNode folder = new GCCFolderNode();

                        //// Assign the value of the path to folder node
                        folder.Include = folderElement.GetAttribute("Include").Value;

                        //// Add the folder node to list of folders
                        this.gccProject.FolderItems.Add(folder);
                    }
                }
            }
        }

        /// <summary>
        /// To get all the elements in project file include the path 
        /// </summary>
        private void addAllFiles(XElement root)
        {
            IEnumerable<XElement> itemGroups = root.GetElements(GCCParserConstants.ItemGroupElementName);

            //// To get all the element include the path and store into GCC Project
            this.gccProject.CompileItems.AddRange(this.addFile(itemGroups, GCCParserConstants.CompileElementName));
            this.gccProject.NoneItems.AddRange(this.addFile(itemGroups, GCCParserConstants.NoneElementName));
        }

        /// <summary>
        /// Add the file node to list of itemgroups
        /// </summary>
        /// <param name="itemGroups">list of item groups</param>
        /// <param name="fileType">File type to parse</param>
        /// <returns>List of sourcefiles</returns>
        private List<GCCSourceFile> addFile(IEnumerable<XElement> itemGroups, string fileType)
        {
            List<GCCSourceFile> sourceFiles = new List<GCCSourceFile>();
            foreach (XElement itemgroup in itemGroups)
            {
                //// Get all the compile/none elements
                IEnumerable<XElement> fileElements = itemgroup.GetElements(fileType);

                //// Iterate through all the compile elements
                foreach (XElement fileElement in fileElements)
                {
                    //// Create a gccfile instance to store the compile/None item in project file
                    GCCSourceFile file = new GCCSourceFile();
                    file.CustomCompilationSetting = new Dictionary<string, string>();
                    file.IsLink = false;

                    //// If the include attribute is set with value
                    if (fileElement.HasAttributes)
                    {
                        file.Include = fileElement.GetAttribute("Include").Value;
                    }

                    //// Find and set the Link element child of compile element
                    if (fileElement.GetFirstElement(GCCParserConstants.LinkElementName) != null)
                    {
                        // A Link child marks the item as linked and stores its text as the logical
                        // path.
                        file.IsLink = true;
                        file.LinkFileLogicalPath = fileElement.GetFirstElement(GCCParserConstants.LinkElementName).Value;
                    }

                    //// Parse all the customcompilersetting elements and update GCCsourcefile compiler setting collection.
                    this.addCustomCompilerSettings(fileElement, file);

                    //// Add the parsed node to list of sourcefiles
                    sourceFiles.Add(file);
                }
            }

            return sourceFiles;
        }

        /// <summary>
        /// Adds the custom compiler settings to the file in GCC project
        /// </summary>
        /// <param name="fileElement">File node</param>
        /// <param name="file">File object</param>
        private void addCustomCompilerSettings(XElement fileElement, GCCSourceFile file)
        {
            //// For each customcompilersetting element add to file's customcompilersetting collection
            foreach (XElement customCompilerSettingElement in fileElement.GetElements(GCCParserConstants.compilerSettingElement))
            {
                //// Do not proceed if it does not contain configuration attribute
                if (this.containsConfigurationAttribute(customCompilerSettingElement))
                {
                    string configuration = this.getConfigNameFromAttr(customCompilerSettingElement);
                    if (!string.IsNullOrEmpty(configuration))
                    {
                        //// Get the value of customcompilersetting element
                        string value = customCompilerSettingElement.Value;
                        // Add throws if one file has two settings for the same configuration name.
                        file.CustomCompilationSetting.Add(configuration, value);
                    }
                }
            }
        }

        /// <summary>
        /// Adds all the configurations to the GCCProject object and parse all toolchain settings in configurations
        /// </summary>
        /// <param name="root">Root of the project file</param>
        private void addConfigurationsAndToolchainSettings(XElement root)
        {
            //// Find the PropertyGroup containing configurations and toolchain settings.
            foreach (XElement propertyGroup in root.GetElements(GCCParserConstants.PropertyGroupElementName))
            {
                //// Do not proceed for propertyGroup elements which does not contain configuration atrtribute
                if (this.containsConfigurationAttribute(propertyGroup))
                {
                    // Groups whose condition does not parse to a name are skipped.
                    string configName = this.getConfigNameFromAttr(propertyGroup);
                    if (!string.IsNullOrEmpty(configName))
                    {
                        //// Create a tool chain property set to assign to the currentconfiguration
                        GCCConfiguration gccConfiguration = new GCCConfiguration();
                        gccConfiguration.ConfigName = configName;
                        this.addToolchainSettings(propertyGroup, gccConfiguration);
                        this.addPreAndPostBuilEvents(propertyGroup, gccConfiguration);
                        this.addOutputPath(propertyGroup, gccConfiguration);

                        this.gccProject.Configurations.Add(gccConfiguration);
                    }
                }
            }
        }

        /// <summary>
        /// Get the configuration name from the property group attribute
        /// </summary>
        /// <param name="element">Element from which configuration name is to be extracted</param>
        /// <returns>Configuration name</returns>
        private string getConfigNameFromAttr(XElement element)
        {
            string configurationName = string.Empty;

            // Expects a condition such as "'$(Configuration)' == 'Debug'". Group 5 is the
            // right-hand value, "Debug". Only one character may sit before "==", and after it the
            // class matches whitespace or a literal 's', so "'a'=='b'" fails to match.
            Regex extractConfigRegEx = new Regex(@"'(.*?)'(\s|\S)(==)(\s|s)'(.*?)'");

            Match matchResult = extractConfigRegEx.Match(element.GetAttribute("Condition").Value);

            if (matchResult.Success)
            {
                configurationName = matchResult.Groups[5].Value;
            }

            return configurationName;
        }

        /// <summary>
        /// Verifies if the element contains configuration attribute with value or not
        /// </summary>
        /// <param name="elemnt"></param>
        /// <returns></returns>
        private bool containsConfigurationAttribute(XElement elemnt)
        {
            // The condition must mention "Configuration"; the check is ordinal and case-sensitive.
            return ((elemnt.HasAttributes) && (elemnt.GetAttribute("Condition") != null)
            && (elemnt.GetAttribute("Condition").Value.Contains("Configuration")));
        }
        
        /// <summary>
        /// Parse the toolchain setting in one configuration
        /// </summary>
        /// <param name="propertyGroup">Configuration node</param>
        /// <param name="config">Toolchainsetting set from the parsed toolchainsetting element</param>
        private void addToolchainSettings(XElement propertyGroup, GCCConfiguration config)
        {
            Dictionary<string, List<string>> toolchainProperties = new Dictionary<string, List<string>>();

            if (propertyGroup != null)
            {
                //// Get the toolchainsetting elements from the property group.
                XElement toolchainSettingElement = propertyGroup.GetFirstElement(GCCParserConstants.ToolchainSettingsElement);

                if (toolchainSettingElement != null)
                {
                    constructToolchainPropertiesFromXML(toolchainProperties, toolchainSettingElement);
                    // The provider's result replaces the empty default options.
                    config.ToolchainOptions = this.provider.GetToolchainSettings(toolchainProperties);
                }
            }
        }

        private static void constructToolchainPropertiesFromXML(Dictionary<string, List<string>> toolchainProperties, XElement toolchainSettingElement)
        {
            //// Find avrgcc element
            XElement avrGccElement = toolchainSettingElement.GetFirstElement(GCCParserConstants.AvrGccElement);
            if (avrGccElement != null)
            {
                //// For each toolchain settings add it to a toolchain property set
                foreach (XElement toolchainpropElement in avrGccElement.Elements())
                {
                    List<string> value = new List<string>();
                    computeToolchainPropertyValue(toolchainpropElement, value);
                    // Add throws on a repeated setting element name inside AvrGcc.
                    toolchainProperties.Add(toolchainpropElement.Name.LocalName, value);
                }
            }
        }

        private static void computeToolchainPropertyValue(XElement toolchainpropElement, List<string> value)
        {
            //// If property has list values retrieve each list value and add it to the property list
            if (toolchainpropElement.GetFirstElement(GCCParserConstants.ListValuesElement) != null)
            {
                // Each list value is trimmed of CR, LF and spaces; a plain value is trimmed of
                // spaces only.
                foreach (XElement valueElement in toolchainpropElement.GetFirstElement(GCCParserConstants.ListValuesElement).GetElements(GCCParserConstants.ValueElement))
                {
                    //// Trim the carriage returns and newline characters and then construct new list item
                    value.Add(valueElement.Value.Trim(new char[] { '\r', '\n', ' ' }));
                }
            }
            else
            {
                //// Trim the spaces and then construct new list item
                value.Add(toolchainpropElement.Value.Trim(new char[] { ' ' }));
            }
        }

        /// <summary>
        /// Finds the pre and post build command
        /// </summary>
        /// <param name="propertyGroup">Configuration node</param>
        /// <param name="config">GCC configuration</param>
        private void addPreAndPostBuilEvents(XElement propertyGroup, GCCConfiguration config)
        {
            // An absent event yields empty, which the setter ignores, keeping the default empty
            // string.
            config.PreBuildEventCommand = this.getBuiltEventCommandIfPresent(GCCParserConstants.PrebuildElement, propertyGroup);

            config.PostBuildEventCommand = this.getBuiltEventCommandIfPresent(GCCParserConstants.PostbuidElement, propertyGroup);
        }

        /// <summary>
        /// Gets the build event command if present
        /// </summary>
        /// <param name="buildEventName">Build event name</param>
        /// <param name="propertyGroup">Configuration node</param>
        /// <returns>PreBulitEvent command</returns>
        private string getBuiltEventCommandIfPresent(string buildEventName, XElement propertyGroup)
        {
            string buildEventCommand = string.Empty;

            XElement eventElement = propertyGroup.GetFirstElement(buildEventName);

            if (eventElement != null)
            {
                buildEventCommand = eventElement.Value;
            }

            return buildEventCommand;
        }

        /// <summary>
        /// Sets the output path of the project
        /// </summary>
        /// <param name="propertyGroup">configuration node</param>
        /// <param name="config">GCC configuration</param>
        private void addOutputPath(XElement propertyGroup, GCCConfiguration config)
        {
            XElement outputPath = propertyGroup.GetFirstElement(GCCParserConstants.OutputPathElement);

            if (outputPath != null)
            {
                config.OutputPath = outputPath.Value;
            }
        }
        
        #region Public Property - GccProject 
        public IGCCProject GCCProject
        {
            get { return this.gccProject; }
        } 
        #endregion
    }
}
