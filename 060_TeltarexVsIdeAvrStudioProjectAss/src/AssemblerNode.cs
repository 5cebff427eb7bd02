/*
 * Defines the project hierarchy node for AVR assembler projects. It creates file and folder nodes,
 * turns added files into MSBuild items, and keeps the EntryFile project property in step with
 * templates and renames. It also lists the project's property pages. Per-configuration toolchain
 * options are changed by parsing the ToolchainSettings string, editing the options object and
 * writing it back as a string, as ModifyAllConfigurationToolchainData does for every
 * configuration. GetToolchainReplacementDictionary turns evaluated MSBuild properties into
 * token-to-value pairs such as ($OutputDir). Rename tracking works only after SetSite, which
 * creates the document listener that calls back into SetEntryFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Toolchain.Interfaces;
using ObvaFen.Utilities;
using Teltarex.VsIde.AvrStudio.Project.Assembler.Automation;
using Teltarex.VsIde.AvrStudio.Project.Assembler.SettingsPage;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;
using Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes;
using Teltarex.VsIde.AvrStudio.Utils;
using EnvDTE;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using OLE = Microsoft.VisualStudio.OLE.Interop;
using VSConstants = Microsoft.VisualStudio.VSConstants;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    public class AssemblerNode : AvrProjectNode
    {
        private AssemblerPackage package;
        /// <summary>
        /// Backing field for SupportsProjectDesigner; it starts as true.
        /// </summary>
        private bool _supportsProjectDesigner = true;
        /// <summary>
        /// Created in SetSite and held for the node's lifetime, so renames of the entry file update
        /// EntryFile.
        /// </summary>
        private ProjectDocumentsListenerForMainFileUpdates projectDocListenerForMainFileUpdates;

        #region ctors

        public AssemblerNode(AssemblerPackage package)
        {
            this.package = package;
            base.CanProjectDeleteItems = true;
        }

        #endregion

        #region overridden properties

        public override int ImageIndex
        {
            get
            {
                return -1;
            }
        }

        public override System.Guid ProjectGuid
        {
            get
            {
                return GuidList.guidAssemblerFactory;
            }
        }

        public override string ProjectType
        {
            get
            {
                return "AssemblerType";
            }
        }

        protected override bool SupportsProjectDesigner
        {
            get { return _supportsProjectDesigner; }
            set { _supportsProjectDesigner = value; }
        }

        #endregion

        #region overridden methods

        public override int SetSite(OLE.IServiceProvider site)
        {
            base.SetSite(site);

            // Set up a listener for the project documents
            projectDocListenerForMainFileUpdates = new ProjectDocumentsListenerForMainFileUpdates((ServiceProvider) this.Site, this);
            projectDocListenerForMainFileUpdates.Init();

            return VSConstants.S_OK;
        }

        protected override ReferenceContainerNode CreateReferenceContainerNode()
        {
            // Returning null gives assembler projects no reference container node.
            return null;
        }

        /// <summary>
        /// Creates the nodes for the project hierarchy
        /// </summary>
        public override FileNode CreateFileNode(ProjectElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // A file that is not on disk is left as is and still gets a node; any other exception
            // from the conversion reaches the caller.
            try
            {
                // Make sure the files are encoded in ASCII
                ConvertToASCIIEncoding(item);
            }
            catch (FileNotFoundException)
            {
                //file not found exception - nothing to do here
            }
            return new AssemblerFileNode(this, item);
        }

        protected override ProjectElement AddFileToMsBuild(string file)
        {
            ProjectElement newItem;
            // The path is first made relative to BaseURI; if the result is still rooted, it is
            // made relative to the project Url instead.
            string path = PathExtension.MakeRelativeIfRooted(file, this.BaseURI);

            if (Path.IsPathRooted(path))
            {
                path = PathExtension.MakeRelative(this.Url, file);
            }

            // .asm and .inc files become Compile items and every other file a None item; both
            // kinds get SubType Code.
            if (IsAssemblerFile(path))
            {
                newItem = this.CreateMsBuildFileItem(path, ProjectFileConstants.Compile);
                newItem.SetMetadata(ProjectFileConstants.SubType, ProjectFileAttributeValue.Code);
            }
            else
            {
                newItem = CreateMsBuildFileItem(path, ProjectFileConstants.None);
                newItem.SetMetadata(ProjectFileConstants.SubType, ProjectFileAttributeValue.Code);
            }

            return newItem;
        }

        /// <summary>
        /// Processing the virtual folders
        /// </summary>
        protected override void ProcessVirtualFolders()
        {
            // create the Labels Folder
            if (this.LabelsNode == null)
            {
                // The labels node is created only when none exists yet, and it is added before the
                // base class processes the remaining virtual folders.
                this.LabelsNode = new AvrLabelsNode(this);
                this.AddChild(this.LabelsNode);
            }
            base.ProcessVirtualFolders();
        }

        protected override void RefreshDependencyNode()
        {
            // create the External Dependencies Node
            if (NavigationView != null && DependenciesFolderNode != null)
            {
                // Runs only when both the navigation view and the dependencies folder exist; the
                // base refresh runs in either case.
                DependenciesFolderNode.RefreshChildren(NavigationView.GetExternalDependencyFiles());
            }
            base.RefreshDependencyNode();
        }

        public override void RefreshNavigationView(vsBuildAction buildAction)
        {
            base.RefreshNavigationView(buildAction);
            // The labels folder is refreshed after the base refresh, and only when both the view
            // and the labels node exist.
            if (NavigationView != null && LabelsNode != null)
            {
                LabelsNode.RefreshChildren(NavigationView.GetLabels());
            }
        }

        #endregion

        #region helper methods

        private bool IsAssemblerFile(string fileName)
        {
            // The extension check ignores case: "Main.ASM" and "defs.inc" match, "main.s" does
            // not.
            if (Path.GetExtension(fileName).ToLower() == ".asm" ||
                Path.GetExtension(fileName).ToLower() == ".inc")
            {
                return true;
            }

            return false;
        }

        protected override FolderNode CreateFolderNode(string path, ProjectElement element)
        {
            return new AssemblerFolderNode(this, path, element);
        }

        protected override void ExecuteAfterReload()
        {
            // Only a new project gets the ($IncludeFile) token written into every configuration's
            // toolchain options, with the reset flag passed as true.
            if (IsNewProject)
            {
                // -include file is not available in 7.0 toolchain properties, so project may not have that value.
                // Add it while loading a new project (not while loading an existing project)
                SetAssemblerIncludeFileProperty("($IncludeFile)", true);
            }
        }

        public override void AddFileFromTemplate(string source, string target)
        {
            // The template is detokenized into the target, then the processor is reset before any
            // later template is processed.
            FileTemplateProcessor.UntokenFile(source, target);
            FileTemplateProcessor.Reset();

            string entryFileProperty = GetProjectProperty(AssemblerProjectFileConstants.EntryFile);
            // Only a templated file added while EntryFile is empty becomes the entry file.
            // Example: target C:\Proj\main.asm with project directory C:\Proj gives \main.asm,
            // which is stored as $(MSBuildProjectDirectory)\main.asm.
            if (string.IsNullOrEmpty(entryFileProperty))
            {
                string initialProjectDirectory = GetProjectProperty(ProjectFileConstants.MSBuildProjectDirectory);
                string entryFile = target.Replace(initialProjectDirectory, "");
                string entryFileWithDollar = @"$(MSBuildProjectDirectory)" + entryFile;
                SetProjectProperty(AssemblerProjectFileConstants.EntryFile, entryFileWithDollar);
            }
        }

        protected override System.Guid[] GetConfigurationDependentPropertyPages()
        {
            // Return the guid property pages of the properties you want to display for project;
            System.Guid[] guids = new System.Guid[]
            {
                typeof (AvrAssemblerBuildSettingsPage).GUID,
                typeof (AvrAssemblerBuildEventsPage).GUID,
                typeof (AvrAssemblerToolchainSettingsPage).GUID,
            };

            return guids;
        }

        protected override System.Guid[] GetConfigurationIndependentPropertyPages()
        {
            // Return the guid property pages of the properties you want to display for project;
            System.Guid[] guids = new System.Guid[]
            {
                typeof (AvrDeviceSettingsPage).GUID,
                typeof (AvrDebugSettingsPage).GUID,
                typeof (ComponentSettingsPage).GUID,
                typeof (AvrAdvancedSettingsPage).GUID,
            };

            return guids;
        }

        protected override System.Guid[] GetPriorityProjectDesignerPages()
        {
            // The configuration-dependent pages come first, then the configuration-independent
            // ones, in the same order as the two lists above.
            System.Guid[] guids = new System.Guid[]
            {
                typeof (AvrAssemblerBuildSettingsPage).GUID,
                typeof (AvrAssemblerBuildEventsPage).GUID,
                typeof (AvrAssemblerToolchainSettingsPage).GUID,
                typeof (AvrDeviceSettingsPage).GUID,
                typeof (AvrDebugSettingsPage).GUID,
                typeof (ComponentSettingsPage).GUID,
                typeof (AvrAdvancedSettingsPage).GUID,
            };

            return guids;
        }

        public override void PrepareBuild(string config, bool cleanBuild)
        {
            // The output directory is created even for a clean; only the base preparation is
            // skipped then.
            PackageUtilities.EnsureOutputPath(this.GetProjectProperty(ProjectFileConstants.OutputDirectory));

            if (!cleanBuild)
            {
                // do not run pre build event when running clean target
                base.PrepareBuild(config, cleanBuild);
            }
        }

        #endregion helper methods

        protected override Logger GetBuildLogger(IVsOutputWindowPane output, IVsHierarchy hierarchy)
        {
            String toolchainName = GetProjectProperty(AssemblerProjectFileConstants.ToolchainName);
            String progLanguage = GetProjectProperty(AssemblerProjectFileConstants.Language);
            String flavour = GetProjectProperty(AssemblerProjectFileConstants.ToolchainFlavour);

            // Toolchain name, flavour and language are read each time a logger is made, so the
            // values current at that moment are used.
            return new AssemblerBuildLogger(output, this.TaskProvider, hierarchy, toolchainName, flavour, progLanguage);
        }

        protected override NodeProperties CreatePropertiesObject()
        {
            return new AssemblerProjectAutomationProperties(this);
        }

        protected override ConfigProvider CreateConfigProvider()
        {
            return new AssemblerConfigProvider(this);
        }

        protected override Platforms GetDefaultDeviceType()
        {
            // The default platform is AVR8, alongside the 8-bit AVR family list from
            // GetDefaultDeviceFamilyList.
            return Platforms.AVR8;
        }

        public override string GetLegacyToolchainName()
        {
            return @"com.Teltarex.AVRAssembler";
        }

        public override void MigrateOutputFileGenerationSettings()
        {
            try
            {
                // All configurations run inside one try. An exception in any configuration stops
                // the remaining ones and is swallowed without a status report.
                foreach (var configName in this.ConfigProvider.GetConfigurationNames())
                {
                    bool bForce = true;
                    AvrProjectConfig config = this.ConfigProvider.GetConfig(configName);
                    // bForce is passed as the second argument of every GetConfigurationProperty
                    // read in this loop.
                    string ToolchainSettings = config.GetConfigurationProperty("ToolchainSettings", bForce);

                    // The current toolchain is cast to IAssemblerToolchain, and the settings
                    // string is parsed together with the project's evaluated avrdevice value.
                    AssemblerToolchainOptions newOptions = ((IAssemblerToolchain)GetCurrentToolchain()).CreateAssemblerToolchainOptions(ToolchainSettings, this.BuildProject.GetPropertyValue("avrdevice"));
                    // Each legacy flag (GenerateListFile, GenerateEepFile, GenerateMapFile) is
                    // copied only when the parsed options already hold the matching avrasm key. It
                    // is stored as a one-element list containing the raw property value.
                    if (newOptions.OtherProperties.ContainsKey("avrasm.assembler.general.GenerateLSSFile"))
                    {
                        IList<string> propDetails = new List<string>() { config.GetConfigurationProperty("GenerateListFile", bForce) };
                        newOptions.OtherProperties["avrasm.assembler.general.GenerateLSSFile"] = propDetails;
                    }
                    if (newOptions.OtherProperties.ContainsKey("avrasm.assembler.general.GenerateEEPFile"))
                    {
                        IList<string> propDetails = new List<string>() { config.GetConfigurationProperty("GenerateEepFile", bForce) };
                        newOptions.OtherProperties["avrasm.assembler.general.GenerateEEPFile"] = propDetails;
                    }
                    if (newOptions.OtherProperties.ContainsKey("avrasm.assembler.general.GenerateMAPFile"))
                    {
                        IList<string> propDetails = new List<string>() { config.GetConfigurationProperty("GenerateMapFile", bForce) };
                        newOptions.OtherProperties["avrasm.assembler.general.GenerateMAPFile"] = propDetails;
                    }
                    // The serialized options replace the configuration's ToolchainSettings.
                    config.SetConfigurationProperty("ToolchainSettings", newOptions.ToString());
                }
            }
            catch (Exception)
            {
                // exception should not crash Studio
            }
        }

        protected override IEnumerable<string> GetDefaultDeviceFamilyList()
        {
            return DeviceFamily.Families8BitAVR;
        }

        public override void AddLanguageProperty()
        {
            // ASSEMBLY is written only when no language is stored, so an existing value is kept.
            if (string.IsNullOrEmpty(this.GetProjectProperty(AssemblerProjectFileConstants.Language)))
            {
                this.SetProjectProperty(AssemblerProjectFileConstants.Language, Language.ASSEMBLY.ToString());
            }
        }

        public ProjectToolchainOptions GetActiveToolchainData()
        {
            // Reads the active configuration only; ModifyAllConfigurationToolchainData reaches all
            // configurations.
            var currentProperties = ConfigurationManager.GetActiveConfigProperties();
            return currentProperties.ToolchainOptions;
        }

        internal IDictionary<string, string> GetToolchainReplacementDictionary()
        {
            Dictionary<string, string> replacementDictionary = new Dictionary<string, string>();

            try
            {
                ICollection<Microsoft.Build.Evaluation.ProjectProperty> properties = this.BuildProject.AllEvaluatedProperties;
                // Single throws when a property is missing or present more than once. The catch
                // below then reports status 12000, and the dictionary keeps only the entries added
                // before the failure.
                Func<string, string> getvalue = (propName) => { return properties.Single(x => x.Name == propName).EvaluatedValue; };

                replacementDictionary.Add("($ProjectName)", getvalue("MSBuildProjectName"));
                replacementDictionary.Add("($EntryFile)", getvalue("EntryFile"));

                // Example: project directory C:\Proj and configuration Debug give ($OutputDir)
                // C:\Proj\Debug. ($OutputFile) is the project name, not the OutputFileName
                // property.
                String outputFolder = Path.Combine(getvalue("MSBuildProjectDirectory"), getvalue("Configuration"));
                replacementDictionary.Add("($OutputDir)", outputFolder);
                replacementDictionary.Add("($OutputFile)", getvalue("MSBuildProjectName"));
                // These three entries are quoted paths built from OutputFileName and
                // OutputFileExtension, not from the project name.
                replacementDictionary.Add("($MapFileName)", GetMapFileNameWithPath());
                replacementDictionary.Add("($LssFileName)", GetLssFileNameWithPath());
                replacementDictionary.Add("($EepFileName)", GetEepFileNameWithPath());

            }
            catch (Exception ex)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(12000, StatusSeverity.Error, "Could not create Assembler replacement dictionary." + ex.Message));
            }

            return replacementDictionary;
        }

        private string GetMapFileNameWithPath()
        {
            var outputFileWithPath = GetOutputfileWithPath();
            if (outputFileWithPath == null)
                return outputFileWithPath;
            // Example: C:\Proj\Debug\Blink.hex becomes "C:\Proj\Debug\Blink.map", with the
            // surrounding quotes included in the string.
            return "\"" + Path.ChangeExtension(outputFileWithPath, ".map") + "\"";
        }

        private string GetOutputfileWithPath()
        {                    
            ICollection<Microsoft.Build.Evaluation.ProjectProperty> properties = this.BuildProject.AllEvaluatedProperties;
            // Each call re-reads AllEvaluatedProperties, and Single throws if any of the four
            // properties is missing.
            Func<string, string> getvalue = (propName) => { return properties.Single(x => x.Name == propName).EvaluatedValue; };

            String outputfolder = Path.Combine(getvalue("MSBuildProjectDirectory"), getvalue("Configuration"));
            // The result is <project dir>\<Configuration>\<OutputFileName><OutputFileExtension>,
            // e.g. C:\Proj\Debug\Blink.hex.
            var outputFileWithPath = Path.Combine(outputfolder, getvalue("OutputFileName") + getvalue("OutputFileExtension"));
            return outputFileWithPath;
        }

        private string GetLssFileNameWithPath()
        {
            var outputFileWithPath = GetOutputfileWithPath();
            if (outputFileWithPath ==null)
                return outputFileWithPath;
            // Same pattern as the map file name, with the .lss extension.
            return "\"" + Path.ChangeExtension(outputFileWithPath, ".lss") + "\"";
        }

        private string GetEepFileNameWithPath()
        {
            var outputFileWithPath = GetOutputfileWithPath();
            if (outputFileWithPath == null)
                return outputFileWithPath;
            // Same pattern as the map file name, with the .eep extension.
            return "\"" + Path.ChangeExtension(outputFileWithPath, ".eep") + "\"";
        }

        private void ModifyAllConfigurationToolchainData(Action<AssemblerToolchainOptions> modification, bool resetCahce = false)
        {
            // Every project configuration is rewritten, not only the active one. The action
            // changes the parsed options object, and those changes are saved by serializing it
            // back into ToolchainSettings.
            IEnumerable<AvrProjectConfig> allConfigurations = ConfigProvider.GetProjectConfigurations();
            foreach (AvrProjectConfig conf in allConfigurations)
            {
                AssemblerToolchainOptions serializedToolchainOptions = GetDeserializedToolchainOptions(conf, resetCahce);
                modification(serializedToolchainOptions);

                string updatedSerializedProperties =
                    serializedToolchainOptions.ToString();

                conf.SetConfigurationProperty(ToolchainDataConstants.ToolchainSettings,
                    updatedSerializedProperties);
            }
        }

        private AssemblerToolchainOptions GetDeserializedToolchainOptions(ProjectConfig config, bool resetCahce)
        {
            // resetCahce becomes the second argument of the ToolchainSettings read, while
            // avrdevice is read with false.
            string serializedProperties = config.GetConfigurationProperty(
                ToolchainDataConstants.ToolchainSettings, resetCahce);

            AssemblerToolchainOptions serializedToolchainOptions =
                ((IAssemblerToolchain)GetCurrentToolchain()).CreateAssemblerToolchainOptions(serializedProperties, config.GetConfigurationProperty("avrdevice", false));
            return serializedToolchainOptions;
        }

        public void SetEntryFile(string filePath)
        {
            // Rooted paths are stored as given and relative ones are prefixed, e.g. src\main.asm
            // becomes $(MSBuildProjectDirectory)\src\main.asm.
            string entryFile = (Path.IsPathRooted(filePath))
                ? filePath
                : @"$(MSBuildProjectDirectory)\" + filePath;

            SetProjectProperty(AssemblerProjectFileConstants.EntryFile,
                entryFile);
            // After the property changes, every assembler file node in the tree gets an icon
            // change notification.
            this.UpdateIcons(this);
        }

        private void SetAssemblerIncludeFileProperty(string includeFileName, bool resetCache = false)
        {
            ModifyAllConfigurationToolchainData((assemblerOptions) =>
            {
                assemblerOptions.IncludeFile = includeFileName;
            }, resetCache);
        }

        private void ConvertToASCIIEncoding(ProjectElement item)
        {
            // Convert from UTF16 to ASCII
            bool supportEncoding =
                Convert.ToBoolean(CustomEditorSettingsContainer.GetPropertyValue(CustomEditorSettingsContainer.SupportEncodingConversion));

            if (supportEncoding)
            {
                string file = item.GetFullPathForElement();
                string fileContent = string.Empty;
                Encoding encoding = Encoding.ASCII;
                // The reader starts with ASCII but detects byte order marks, so CurrentEncoding
                // differs from ASCII only when the file begins with a Unicode byte order mark.
                using (StreamReader reader = new StreamReader(file, encoding))
                {
                    fileContent = reader.ReadToEnd();
                    encoding = reader.CurrentEncoding;
                }
                if (encoding != Encoding.ASCII)
                {
                    // Only files that had such a mark are rewritten in ASCII, and the encoder
                    // writes characters outside ASCII as '?'. Files without a mark are not
                    // touched.
                    using (StreamWriter writer = new StreamWriter(file, false, Encoding.ASCII))
                    {
                        writer.Write(fileContent);
                        writer.Flush();
                    }
                }
            }
        }

        private void UpdateIcons(HierarchyNode node)
        {
            // Walks the children depth-first, descending into folder and project nodes. It raises
            // an icon-handle change on each assembler file node so the hierarchy asks for that
            // icon again.
            for (HierarchyNode child = node.FirstChild; child != null; child = child.NextSibling)
            {
                if (child is AssemblerFolderNode || child is AssemblerNode)
                {
                    UpdateIcons(child);
                }

                if (child is AssemblerFileNode)
                {
                    (child).OnPropertyChanged(child, (int)__VSHPROPID.VSHPROPID_IconHandle, 0U);
                }
            }
        }
    }
}
