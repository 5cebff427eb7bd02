namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Services;
    using global::ObvaFen.Utilities.Shell;
    using Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference;
    using Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference.View;
    using Teltarex.VsIde.AvrStudio.Project.Management;
    using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
    using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;
    using Teltarex.VsIde.AvrStudio.Project.Management.VirtualNodes;
    using Teltarex.VsIde.AvrStudio.Utils;
    using Teltarex.VsIde.AvrStudio.Utils.Windows;
    using EnvDTE;
    using global::Microsoft.Build.Utilities;
    using global::Microsoft.VisualStudio;
    using global::Microsoft.VisualStudio.OLE.Interop;
    using global::Microsoft.VisualStudio.Project;
    using global::Microsoft.VisualStudio.Shell;
    using global::Microsoft.VisualStudio.Shell.Interop;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Forms;
    using Microsoft.VisualStudio.ComponentModelHost;
    using ToolchainLanguage = global::ObvaFen.Extensibility.Toolchain.Language;

    /// <summary>
    /// It is the project class.
    /// </summary>
    public class AvrGCCNode : AvrProjectNode, IReferenceManager, IVsFilterAddProjectItemDlg2
    {
        /// <summary>
        /// defines the default config name
        /// </summary>
        private const string DefaultConfig = "Debug";

        /// <summary>
        /// configuration manager
        /// </summary>
        private Management.ConfigurationManager _configurationManager;

        public AvrGCCNode()
        {
            _configurationManager = base.ConfigurationManager;
        }

        /// <summary>
        /// Language of the project
        /// </summary>
        private AvrGccLanguage _language;

        /// <summary>
        /// Format is "library name"
        /// </summary>
        private const string QuotedFormat = "\"{0}\"";

        /// <summary>
        /// reference to environment DTE
        /// </summary>
        private DTE _dte;

        /// <summary>
        /// AVR extender(Allow device change) to Visual Studio project system CATID
        /// </summary>
        private static readonly Guid projectExtenderCATID =
            Guid.Parse("{39795712-E751-445D-AADC-66B4E102D343}");

        #region IReferenceManager Members

        /// <summary>
        /// Gets the list of already added project references
        /// </summary>
        /// <returns>The list of already added project references</returns>
        public IEnumerable<AddReference.ProjectReference> GetExistingProjectReferences()
        {
            List<AddReference.ProjectReference> existingProjectReferenceNames =
                new List<AddReference.ProjectReference>();

            // get all the existing project references
            this.GetReferenceContainer().EnumReferences().ForEach(node =>
            {
                if (node is ProjectReferenceNode)
                {
                    ProjectReferenceNode projReferenceNode = node as ProjectReferenceNode;
                    existingProjectReferenceNames.Add(new AddReference.ProjectReference() { Name = projReferenceNode.Caption, Guid = projReferenceNode.ReferencedProjectGuid, Path = projReferenceNode.ReferencedProjectRelativePath });
                }
            });

            return existingProjectReferenceNames;
        }

        /// <summary>
        /// Persists the project reference nodes.
        /// </summary>
        /// <param name="references">The references that needs to persisted.</param>
        public void PersistProjectReferenceNodes(IEnumerable<AddReference.ProjectReference> references)
        {
            references.ForEach(reference =>
            {
                VSCOMPONENTSELECTORDATA selectorData = new VSCOMPONENTSELECTORDATA()
                {
                    // Set the reference name here.
                    bstrTitle = reference.Name,

                    // Set the reference base directory here.
                    bstrFile = GetReferencedProjectBaseDirectory(reference.Path),

                    // Set the reference GUID here. format should be in "<guid>|<PATH>" format.
                    bstrProjRef = reference.Guid + "|" + reference.Path,

                    // For project references.
                    type = VSCOMPONENTTYPE.VSCOMPONENTTYPE_Project
                };

                // Finally, add the reference.
                this.GetReferenceContainer().AddReferenceFromSelectorData(selectorData, null);
            });
        }

        /// <summary>
        /// Return the absolute path of the referenced project.
        /// </summary>
        /// <param name="path">relative path of the referenced project.</param>
        /// <returns>Absolute path of the referenced project</returns>
        private string GetReferencedProjectBaseDirectory(string path)
        {
            // The reference path is resolved against this project's folder, and only the directory
            // of the referenced project file is kept, e.g. "..\lib\l.cproj" from C:\p gives
            // C:\lib.
            path = Path.GetDirectoryName(Path.GetFullPath(Path.Combine(this.ProjectMgr.ProjectFolder, path)));
            return path;
        }

        /// <summary>
        /// removes the project reference nodes from the add reference window.
        /// </summary>
        /// <param name="references">The references that needs to be removed.</param>
        public void RemoveProjectReferenceNodes(IEnumerable<AddReference.ProjectReference> references)
        {
            this.GetReferenceContainer().EnumReferences().ForEach(node =>
            {
                if (node is ProjectReferenceNode)
                {
                    ProjectReferenceNode projRefNode = node as ProjectReferenceNode;
                    // A reference is removed only when both name and GUID match; a name match with
                    // a different GUID is kept. Removing nodes while walking the enumeration
                    // depends on EnumReferences returning a separate list.
                    if (references.Any(reference => reference.Name.Equals(projRefNode.Caption) && reference.Guid.Equals(projRefNode.ReferencedProjectGuid)))
                    {
                        node.Remove(false);
                    }
                }
            });
        }

        /// <summary>
        /// Gets the list of all the available project references
        /// </summary>
        /// <returns>The list of all available project references</returns>
        public IEnumerable<AddReference.ProjectReference> GetAllAvailableProjectReferences()
        {
            List<AddReference.ProjectReference> projectsNames = new List<AddReference.ProjectReference>();
            DTE dte = ShellServices.DTE();

            if (dte != null && dte.Solution != null)
            {
                // As per spec, only library project can be referenced.
                foreach (EnvDTE.Project proj in dte.Solution.Projects)
                {
                    if (proj != null && proj.Properties != null)
                    {
                        // Don't return the selected project itself
                        if (proj.Name.Equals(this.ProjectName))
                        {
                            continue;
                        }

                        Properties config;
                        if (proj.ConfigurationManager == null || proj.ConfigurationManager.ActiveConfiguration == null ||
                            proj.ConfigurationManager.ActiveConfiguration.Properties == null)
                        {
                            continue;
                        }

                        config = proj.ConfigurationManager.ActiveConfiguration.Properties;

                        // Only projects whose active configuration builds a static library are
                        // offered; this relies on every project exposing an "OutputType" item,
                        // since Item and Value are not checked for null.
                        if (config.Item("OutputType").Value.Equals(BuildOutputArtifactType.StaticLibrary.ToString()))
                        {
                            string projectFullName = proj.FullName;
                            string solutionDirectory = Path.GetDirectoryName(dte.Solution.FullName);
                            // A trailing separator is appended so the Uri treats the solution
                            // directory as a folder; without it the last directory name would drop
                            // out of the relative path.
                            string path = this.GetRelativePath(projectFullName, solutionDirectory + Path.DirectorySeparatorChar);
                            // Guid.Empty is returned when the solution service is missing or the
                            // unique name is not found.
                            Guid projectGuid = this.GetProjectGuid(proj.UniqueName);

                            projectsNames.Add(new AddReference.ProjectReference()
                            {
                                Name = proj.Name,
                                Guid = projectGuid,

                                // Path could be null if referenced project and referring project are not in same sln
                                Path = string.IsNullOrEmpty(path) ? proj.FullName : path
                            });
                        }
                    }
                }
            }

            return projectsNames;
        }

        /// <summary>
        /// Sets the libname,libpath,PGUID as recently copied library.
        /// </summary>
        /// <param name="libname">library name</param>
        /// <param name="libpath">library file path.</param>
        /// <param name="pguid">project GUID.</param>
        /// <param name="isprojlib">is project library.</param>
        public void SetAsRecentlyCopiedReference(string libname, string libpath, Guid pguid, bool isprojlib)
        {
            ReferenceCopyState.LibName = libname;
            ReferenceCopyState.LibPath = libpath;
            // The project GUID is only replaced when copying a project library; for a toolchain
            // library the previous GUID remains but IsProjLib is false, so paste ignores it.
            if (isprojlib)
            {
                ReferenceCopyState.ProjGuid = pguid;
                ReferenceCopyState.IsProjLib = isprojlib;
            }
            else
            {
                ReferenceCopyState.IsProjLib = isprojlib;
            }
        }

        /// <summary>
        /// Modifies the AssemblyReferences list.
        /// </summary>
        /// <param name="assemblyReferences">The list of assembly references that needs to be modified</param>
        /// <param name="libraryAction">The library action that would be performed on the list.</param>
        /// <param name="reloadUI">true to reload UI elements</param>
        public void ModifyAssemblyReferences(IEnumerable<ToolchainLibrary> assemblyReferences, LibraryAction libraryAction, bool reloadUI = true)
        {
            // This method would modify all the configuration's to reflect the changes in assembly references
            // User might have changed the current configuration without pressing ok and might cancel the window after deleting/adding
            // assembly references.
            foreach (AvrProjectConfig config in this.ConfigProvider.GetProjectConfigurations())
            {
                ProjectToolchainOptions toolchainSettings = config.Properties.ToolchainOptions;
                IList<string> librariesInProjectConfiguration = toolchainSettings.Linker.Libraries;
                IList<string> librarySearchPathsInProjectConfiguration = toolchainSettings.Linker.LibrarySearchPaths;
                // A null list still writes the options back for every configuration and still
                // reloads the UI.
                if (assemblyReferences != null)
                {
                    foreach (ToolchainLibrary assemblyReference in assemblyReferences)
                    {
                        if (libraryAction == LibraryAction.Add)
                        {
                            // Names and search paths are added only when missing, so adding the
                            // same library twice leaves one entry.
                            if (!librariesInProjectConfiguration.Contains(assemblyReference.LibraryName))
                            {
                                librariesInProjectConfiguration.Add(assemblyReference.LibraryName);
                            }

                            if (!librarySearchPathsInProjectConfiguration.Contains(assemblyReference.LibraryPath))
                            {
                                librarySearchPathsInProjectConfiguration.Add(assemblyReference.LibraryPath);
                            }
                        }
                        else
                        {
                            // Remove drops the library name but leaves its search path, because
                            // other libraries may share that path.
                            if (libraryAction == LibraryAction.Remove && librariesInProjectConfiguration.Contains(assemblyReference.LibraryName))
                            {
                                librariesInProjectConfiguration.Remove(assemblyReference.LibraryName);
                            }
                        }
                    }
                }

                // The options object is assigned back so the configuration persists the edited
                // lists.
                config.Properties.ToolchainOptions = toolchainSettings;
            }

            if (reloadUI)
            {
                this.GetReferenceContainer().LoadReferencesFromBuildProject(this.BuildProject);
            }
        }

        /// <summary>
        /// Gets the database for all available toolchain libraries.
        /// </summary>
        /// <returns>All the available toolchain libraries.</returns>
        public IEnumerable<ToolchainLibrary> GetAllAvailableToolchainLibraries()
        {
            try
            {
                // Failures from the toolchain or device lookup are reported as a status error and
                // an empty list is returned, so callers never get null.
                IEnumerable<string> toolchainLibraries = this.GetCurrentToolchain().GetDeviceSupportInformationProvider().GetSupportedToolchainLibraries(((IProjectHandle)this).DeviceName);
                List<ToolchainLibrary> availableToolchainLibs = new List<ToolchainLibrary>();
                toolchainLibraries.ForEach(library =>
                {
                    // Available toolchain libraries carry an empty path; only the name is used for
                    // matching.
                    availableToolchainLibs.Add(new ToolchainLibrary(library, string.Empty));
                });

                return availableToolchainLibs;
            }
            catch (Exception exception)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status(12000, StatusSeverity.Error, "Problem while getting Toolchain libraries", exception));
            }

            return Enumerable.Empty<ToolchainLibrary>();
        }

        /// <summary>
        /// Gets all the already added toolchain libraries and their paths.
        /// </summary>
        /// <returns>All the already added toolchain libraries and their paths</returns>
        public IEnumerable<ToolchainLibrary> GetExistingToolchainLibraries()
        {
            List<ToolchainLibrary> existingToolchainLib = new List<ToolchainLibrary>();
            AvrGCCReferenceContainerNode avrGccReferenceContainerNode = this.GetReferenceContainer() as AvrGCCReferenceContainerNode;
            if (avrGccReferenceContainerNode != null)
            {
                // Check the intersection of two lists to make sure that the *.a file that are present as reference are actually existing in availableLibraries.
                IEnumerable<ToolchainLibrary> availableLibraries = this.GetAllAvailableToolchainLibraries();
                avrGccReferenceContainerNode.EnumerateToolchainLibraries().ForEach(library =>
                {
                    // Only referenced libraries that the current toolchain still offers for this
                    // device are reported; others are left out silently.
                    if (availableLibraries.Any(availableLib => availableLib.LibraryName.Equals(library)))
                    {
                        existingToolchainLib.Add(new ToolchainLibrary(library, string.Empty));
                    }
                });
            }

            return existingToolchainLib;
        }
        #endregion

        /// <summary>
        /// This method returns the relative path of given absolute path w.r.to another given absolute path.
        /// </summary>
        /// <param name="obsolutePath">absolute path for which we want to get relative path.</param>
        /// <param name="relativeToPath">absolute path to which we want to keep path relative.</param>
        /// <returns>Relative path of given absolute path.</returns>
        private string GetRelativePath(string obsolutePath, string relativeToPath)
        {
            Uri pathUri = new Uri(obsolutePath);
            Uri referenceUri = new Uri(relativeToPath);

            Uri relativeUri = referenceUri.MakeRelativeUri(pathUri);
            string relativePath = Uri.UnescapeDataString(relativeUri.ToString());
            // MakeRelativeUri returns an absolute URI when the paths do not share a root, e.g.
            // different drives; that absolute result is returned as a local path.
            if (relativeUri.IsAbsoluteUri)
            {
                return pathUri.LocalPath;
            }

            // Ensures it is a valid relative path by putting ../ in the start.
            else
            {
                // The reference base is the solution directory, so the "../" prefix makes the path
                // relative one level above it, e.g. solution C:\s\ and project C:\s\lib\l.cproj
                // give "../lib/l.cproj". The result uses forward slashes, with URI escaping such as
                // %20 turned back into the original characters.
                return "../" + relativePath;
            }
        }

        /// <summary>
        /// Gets the project id of the project which matches with the unique name.
        /// </summary>
        /// <param name="uniqueName">The unique name of the project whose project id needs to be found.</param>
        /// <returns>The project id</returns>
        private Guid GetProjectGuid(string uniqueName)
        {
            Guid guid = Guid.Empty;

            IVsHierarchy hierarchy;
            IVsSolution solution = ShellServices.IVsSolution();

            // Get the project hierarchy for given unique name.
            if (solution != null && (solution.GetProjectOfUniqueName(uniqueName, out hierarchy) == VSConstants.S_OK))
            {
                // Get the guid from project hierarchy.
                solution.GetGuidOfProject(hierarchy, out guid);
            }

            return guid;
        }

        /// <summary>
        /// Gets the extension file nodes that are shipping at this moment.
        /// </summary>
        /// <returns>The extension file nodes that are loaded to the IDE through the Managed Extensibility Framework (MEF)</returns>
        private IEnumerable<IExtensionFileNode> GetExtensionFileNodes()
        {
            IComponentModel service = ATServiceProvider.GetService<SComponentModel, IComponentModel>();
            if (service == null)
            {
                throw new InvalidOperationException("Unable to get the component model service. Toolchain Provider cannot be initialized");
            }

            return service.GetExtensions<IExtensionFileNode>();
        }

        /// <summary>
        /// Gets an index into the list of icons that are provided by an implementation of the ImageList property.
        /// </summary>
        public override int ImageIndex
        {
            get { return -1; }
        }

        /// <summary>
        /// Creates the configuration provider of the project.
        /// </summary>
        /// <returns>The configuration provider.</returns>
        protected override ConfigProvider CreateConfigProvider()
        {
            return new AvrGccConfigProvider(this);
        }

        /// <summary>
        /// Gets the GUID of the project factory.
        /// </summary>
        public override System.Guid ProjectGuid
        {
            get
            {
                return GuidList.GuidAvrGccFactory;
            }
        }

        /// <summary>
        /// Gets the project type name.
        /// </summary>
        /// <returns>The project type</returns>
        public override string ProjectType
        {
            get { return "AvrGCC"; }
        }

        /// <summary>
        /// Refreshes the dependency node by calling RefreshChildren() on ExternalDependenciesFolderNode.
        /// This method should be called when child nodes in the Dependencies > External node may have been changed
        /// </summary>
        protected override void RefreshDependencyNode()
        {
            try
            {
                if (this.NavigationView != null && this.DependenciesFolderNode != null)
                {
                    List<DependenciesNavigationViewData> navigationViewData = new List<DependenciesNavigationViewData>();
                    // The current external dependency files are collected first and used to
                    // rebuild the Dependencies folder children.
                    navigationViewData.AddRange(this.NavigationView.GetExternalDependencyFiles());
                    ((AvrVirtualFolderNode)this.DependenciesFolderNode).RefreshChildren(navigationViewData);
                }

                // Errors from the navigation view or the refresh are not critical and are ignored
                // in the catch below, including those from the base call.
                base.RefreshDependencyNode();
            }
            catch (Exception)
            {
                // Can't get external dependency files. Ignore the exception as it is not critical here.
            }
        }

        /// <summary>
        /// This method refreshes the project references
        /// </summary>
        protected override void RefreshReferencesNode()
        {
            this.GetReferenceContainer().LoadReferencesFromBuildProject(this.BuildProject);
        }

        /// <summary>
        /// This method gets called if there is a change in project settings and reloads the reference 
        /// node.
        /// </summary>
        /// <param name="sender">AvrGCCNode</param>
        /// <param name="e">EventArgs.</param>
        private void AvrGCCNode_PTCOChanged(object sender, EventArgs e)
        {
            RefreshReferencesNode();
        }

        /// <summary>
        /// Creates the associated reference container node.
        /// </summary>
        /// <returns>AvrGCCReferenceContainerNode</returns>
        protected override ReferenceContainerNode CreateReferenceContainerNode()
        {
            // Returns the referencecontainer associated with the current instance
            return new AvrGCCReferenceContainerNode(this);
        }

        /// <summary>
        /// Called by the shell tp determine the status of our commands?
        /// </summary>
        /// <param name="cmdGroup">Commang GUID.</param>
        /// <param name="cmd">Command id.</param>
        /// <param name="handled">Command is handled or not.</param>
        /// <returns>Status of the query,handled or not.</returns>
        protected override QueryStatusResult QueryStatusCommandFromOleCommandTarget(Guid cmdGroup, uint cmd, out bool handled)
        {
            if (cmdGroup == Microsoft.VisualStudio.Project.VsMenus.guidStandardCommandSet2K)
            {
                VSConstants.VSStd2KCmdID command = (VSConstants.VSStd2KCmdID)cmd;
                switch (command)
                {
                    case VSConstants.VSStd2KCmdID.ADDREFERENCE:
                        handled = true;
                        // Add Reference from the standard command set is always reported as
                        // supported and enabled for this project.
                        return QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                }
            }

            return base.QueryStatusCommandFromOleCommandTarget(cmdGroup, cmd, out handled);
        }

        /// <summary>
        /// Warns the user if file with same name already exists in parent node.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="newFileName">Name of the new file.</param>
        /// <returns>True if file with same name exists in parent node, false otherwise.</returns>
        protected override bool WarnUserIfFileWithSameNameExistsInParentNode(HierarchyNode parentNode, string newFileName)
        {
            // Get the newly added file name without extension.
            string newFile = Path.GetFileNameWithoutExtension(newFileName);
            string fileExt = Path.GetExtension(newFileName);
            // Only files with a compilable extension are checked; any other file never triggers
            // the warning.
            IEnumerable<string> compilableExt = this.Language.GetCompilableFileExtensions();
            if (!compilableExt.Contains(fileExt))
            {
                return false;
            }

            bool fileFound = false;
            string parentNodeUrl = Path.GetDirectoryName(parentNode.Url);

            ProjectItems itemsParent = null;

            // For a code file, check whether any other file with same name exists in parent's directory.
            object parentNodeAutomationObject = parentNode.GetAutomationObject();

            // If the parent node is a project then get the project items and check whether any existing file matches with the new file name.
            if (parentNode is AvrProjectNode && parentNodeAutomationObject is EnvDTE.Project)
            {
                itemsParent = ((EnvDTE.Project)parentNodeAutomationObject).ProjectItems;
            }
            else if (parentNode is AvrFolderNode && parentNodeAutomationObject is ProjectItem)
            {
                itemsParent = ((ProjectItem)parentNodeAutomationObject).ProjectItems;
            }

            // If there are no project items then obviously this is the first file so return false.
            if (itemsParent == null)
            {
                return false;
            }

            // ProjectItems is a 1-based collection, so the loop runs from 1 to Count inclusive.
            for (int itemNum = 1; itemNum <= itemsParent.Count; itemNum++)
            {
                ProjectItem item = itemsParent.Item(itemNum);

                // Is file of item type.
                if (string.Compare(item.Kind, VSConstants.ItemTypeGuid.PhysicalFile_string, true) == 0)
                {
                    // Compare whether file with the same file name exists in list of compilable extensions
                    string itemName = Path.GetFileNameWithoutExtension(item.Name);
                    string itemExt = Path.GetExtension(item.Name);

                    // Files clash when base names match ignoring case and both extensions are
                    // compilable, e.g. adding "main.cpp" next to "main.c", since both would likely
                    // yield the same object file name.
                    if ((newFile.Equals(itemName, StringComparison.OrdinalIgnoreCase) && compilableExt.Contains(itemExt)))
                    {
                        string errorMessage = string.Format(Resources.FileExistsIntheCurrentDirectory, newFile, parentNodeUrl);
                        // The warning is shown once and the scan stops at the first clash.
                        ATServiceProvider.DialogService.ShowDialog((System.Windows.Window)null, errorMessage, ATServiceProvider.StudioInfoService.DisplayName, null, DialogIcon.Warning);
                        fileFound = true;
                        break;
                    }
                }
            }

            return fileFound;
        }

        /// <summary>
        /// This method is called by the project after reloading the project (due to a change of the
        /// project file); it creates new objects which wrap the msbuild items inside the project file.
        /// The project calls this method for each build item in the project file.
        /// </summary>
        /// <param name="item">An MSDBuild build item.</param>
        /// <returns>A node with the specified build action, or a node with "None" build action if an
        /// unknown value is passed.</returns>
        public override Microsoft.VisualStudio.Project.FileNode CreateFileNode(ProjectElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            string fileExtension = Path.GetExtension(item.GetMetadata(ProjectFileConstants.Include));
            IEnumerable<IExtensionFileNode> fileNodes = this.GetExtensionFileNodes();

            // Load the node with the implementation provided by the extensions.
            // If nothing is provided then load it with the AvrGccFileNode
            if (fileNodes.Any() && !string.IsNullOrEmpty(fileExtension))
            {
                // The first extension whose supported file type equals the item's extension
                // exactly wins; the comparison is case sensitive.
                IExtensionFileNode extensionFileNode = fileNodes.Where(x => x.SupportedFileType == fileExtension).FirstOrDefault();
                if (extensionFileNode != null)
                {
                    return extensionFileNode.CreateFileNode(this, item);
                }
            }

            // Items without an extension, or with no matching extension, get the default file
            // node.
            return new AvrGccFileNode(this, item);
        }

        /// <summary>
        /// Create dependent file node.
        /// </summary>
        /// <param name="item">Project item.</param>
        /// <returns>The dependent file node.</returns>
        public override DependentFileNode CreateDependentFileNode(ProjectElement item)
        {
            return new AvrGccDependentFileNode(this, item);
        }

        /// <summary>
        /// Create folder node.
        /// </summary>
        /// <param name="path">The path to the node that is about to be created.</param>
        /// <param name="element">The project element associated to the new node.</param>
        /// <returns>FolderNode.</returns>
        protected override Microsoft.VisualStudio.Project.FolderNode CreateFolderNode(string path, ProjectElement element)
        {
            return new AvrGccFolderNode(this, path, element);
        }

        /// <summary>
        /// Add MS Build FileItem and sets the metadata of that item.
        /// </summary>
        /// <param name="file">File that needs to be added.</param>
        /// <returns>Newly added ProjectElement</returns>
        protected override ProjectElement AddFileToMsBuild(string file)
        {
            ProjectElement newItem;
            // The file path is made relative to the project base; if it stays rooted, a second
            // attempt is made from the project URL.
            string relativeFilePath = file.MakeRelativeIfRooted(this.BaseURI);

            // if still rooted that means that the file is on a different drive
            if (Path.IsPathRooted(relativeFilePath))
            {
                relativeFilePath = this.Url.MakeRelative(file);
            }

            if (this.IsCodeFile(relativeFilePath))
            {
                newItem = this.CreateMsBuildFileItem(relativeFilePath, ProjectFileConstants.Compile);
                newItem.SetMetadata(ProjectFileConstants.SubType, ProjectFileAttributeValue.Code);
            }
            else
            {
                newItem = this.CreateMsBuildFileItem(relativeFilePath, ProjectFileConstants.None);
                // Non-code files are added with the None build action but still get the Code
                // subtype.
                newItem.SetMetadata(ProjectFileConstants.SubType, ProjectFileAttributeValue.Code);
            }

            return newItem;
        }

        public override bool IsCodeFile(string fileName)
        {
            // The extension is lower-cased before the lookup, so ".C" and ".c" are treated alike;
            // this relies on the language's list being in lower case.
            string fileExtension = Path.GetExtension(fileName).ToLowerInvariant();
            IEnumerable<string> codeExt = Language.GetCodeFileExtensions();
            return codeExt.Contains(fileExtension);
        }
        #region Property Page Implementation
        /// <summary>
        /// This method creates property pages corresponding to active project configuration
        /// </summary>
        /// <returns>Array of project specific dynamic configuration specific property pages</returns>
        protected override Guid[] GetConfigurationDependentPropertyPages()
        {
            return new Guid[] {
                typeof(Teltarex.VsIde.AvrStudio.Project.Gcc.SettingsPage.AvrGccBuildSettingsPage).GUID,
                typeof(Teltarex.VsIde.AvrStudio.Project.Gcc.SettingsPage.AvrGccBuildEventsPage).GUID,
                typeof(AvrGccBaseToolchainSettingsPage).GUID
            };
        }

        /// <summary>
        /// This method creates project specific dynamic (configuration independent) property pages
        /// </summary>
        /// <returns>Array of project specific dynamic configuration independent property pages</returns>
        protected override Guid[] GetConfigurationIndependentPropertyPages()
        {
            List<Guid> dynamicProperyPages = new List<Guid>();
            dynamicProperyPages.Add(typeof(AvrDeviceSettingsPage).GUID);
            dynamicProperyPages.Add(typeof(AvrDebugSettingsPage).GUID);
            dynamicProperyPages.Add(typeof(ComponentSettingsPage).GUID);
            dynamicProperyPages.Add(typeof(AvrAdvancedSettingsPage).GUID);

            return dynamicProperyPages.ToArray();
        }

        /// <summary>
        /// Gets the DynamicPropertyPages that need to be shown by default.
        /// If there are more than 3 global pages those presented here(Up to a maximum of 4) would be the ones
        /// that would be active when the project is opened for the first time.
        /// </summary>
        /// <returns>THe list of GUID of DynamicPropertyPages that need to be shown by default.</returns>
        protected override Guid[] GetPriorityProjectDesignerPages()
        {
            return new Guid[] {
                typeof(Teltarex.VsIde.AvrStudio.Project.Gcc.SettingsPage.AvrGccBuildSettingsPage).GUID,
                typeof(Teltarex.VsIde.AvrStudio.Project.Gcc.SettingsPage.AvrGccBuildEventsPage).GUID,
                typeof(AvrGccBaseToolchainSettingsPage).GUID,
                typeof(AvrDeviceSettingsPage).GUID,
                typeof(AvrDebugSettingsPage).GUID,
                typeof(ComponentSettingsPage).GUID,
                typeof(AvrAdvancedSettingsPage).GUID
            };
        }
        #endregion

        /// <summary>
        /// Supports project designer or not.
        /// </summary>
        private bool supportsProjectDesigner;
        protected override bool SupportsProjectDesigner
        {
            get
            {
                return supportsProjectDesigner;
            }

            set
            {
                supportsProjectDesigner = value;
            }
        }

        #region project overrides
        /// <summary>
        /// This function is called when the user add project reference
        /// </summary>
        /// <returns>Returns the result of add project reference.</returns>
        public override int AddProjectReference()
        {
            var dialog = new AddReferenceWindow(this);
            dialog.SetDteMainWindowAsOwner();

            dialog.ShowModal();

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Loads a project file. Called by the Project Factory on
        /// project load.
        /// </summary>
        /// <param name="fileName">Path to file to be loaded</param>
        /// <param name="location">Location where project is to
        /// be loaded</param>
        /// <param name="name">Name of the project to be loaded</param>
        /// <param name="flags">Set of flag values taken from the
        /// VSLOADFLAGS enumeration</param>
        /// <param name="iidProject">Identifier of the interface
        /// that the caller wants returned</param>
        /// <param name="canceled">An out parameter specifying
        /// if the project load was canceled</param>
        public override void Load(string fileName, string location, string name, uint flags, ref Guid iidProject, out int canceled)
        {
            // Base load must come first; the automation object is then fetched for its side effect
            // of setting up the default configuration, which _configurationManager needs for the
            // next step.
            base.Load(fileName, location, name, flags, ref iidProject, out canceled);

            // To get the Default cconfiguration
            this.GetAutomationObject();

            // Reload the references when the toolchain options change
            var buildConfiguration = _configurationManager.GetActiveConfigProperties();
            if (buildConfiguration != null)
            {
                // The handler is attached only to the configuration that is active at load time,
                // so toolchain changes in other configurations do not refresh references through
                // it.
                buildConfiguration.PTCOChanged += AvrGCCNode_PTCOChanged;
            }
        }
        #endregion

        /// <summary>
        /// This method checks whether given file is already opened in IDE or not.
        /// </summary>
        /// <param name="fileFullPath">Full file path which needs to be checked.</param>
        /// <returns>true if file is already opened, false otherwise.</returns>
        private bool IsGivenFileAlreadyOpened(string fileFullPath)
        {
            foreach (EnvDTE.Document item in _dte.Documents)
            {
                if (Path.GetFullPath(fileFullPath).Equals(item.FullName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Resets the force re-compile option, if set.
        /// </summary>
        private void CheckForceReCompileOption()
        {
            // This reads the active configuration's Name without a null check, so it relies on
            // _configurationManager being set and having an active configuration when a save
            // completes.
            var currentConfiguration = this.ConfigProvider.GetConfig(_configurationManager.GetActiveConfigProperties().Name);
            if (currentConfiguration != null && currentConfiguration.Properties != null && currentConfiguration.Properties.ForceRecompile)
            {
                // The flag is cleared before files are deleted, so a forced recompile clears the
                // output once per save that sees the flag, not on every save.
                currentConfiguration.Properties.ForceRecompile = false;
                DeleteOutputFiles();
            }
        }

        /// <summary>
        /// This method returns the toolchain's preferred library extension.
        /// </summary>
        /// <returns>Tool Chain library file extension.</returns>
        public string GetToolchainSpecificLibraryFileExtension()
        {
            try
            {
                IToolchain toolchain = this.GetCurrentToolchain();
                string extension = string.Empty;
                if (toolchain != null)
                {
                    string language = this.ProjectMgr.GetProjectProperty(ProjectFileConstants.Language);
                    // Language is compared with the C and C++ names; any other value returns an
                    // empty extension.
                    if (language == ToolchainLanguage.C.ToString())
                    {
                        ICCompilerToolchain cToolchain = toolchain as ICCompilerToolchain;
                        if (cToolchain != null)
                        {
                            extension = cToolchain.Archiver.SupportedOutputFileExtension;
                        }
                    }
                    else if (language == ToolchainLanguage.CPP.ToString())
                    {
                        ICppCompilerToolchain cppToolchain = toolchain as ICppCompilerToolchain;
                        if (cppToolchain != null)
                        {
                            extension = cppToolchain.Archiver.SupportedOutputFileExtension;
                        }
                    }
                }

                return extension;
            }
            catch (Exception ex)
            {
                // Any failure is reported as a warning and an empty extension is returned, so
                // callers must cope with an empty string.
                ATServiceProvider.StatusService.ReportWarning(string.Format("Failed to get tool chain specific library file extension", ex.Message), ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the tool chain specific output file extensions.
        /// </summary>
        /// <returns>Returns all available output file extensions.</returns>
        private IEnumerable<string> GetToolchainSpecificOutputFileExtensions()
        {
            IToolchainService toolchainService = ATServiceProvider.ToolchainService;
            List<string> outputFileExtensions = new List<string>();
            if (toolchainService != null)
            {
                string toolchainName = this.GetProjectProperty(ProjectFileConstants.ToolchainName);
                string toolchainFlavour = this.GetProjectProperty(ProjectFileConstants.ToolchainFlavour);
                string language = this.GetProjectProperty(ProjectFileConstants.Language);
                if (!string.IsNullOrEmpty(toolchainName) && !string.IsNullOrEmpty(toolchainFlavour) && !string.IsNullOrEmpty(language))
                {
                    if (language == ToolchainLanguage.C.ToString())
                    {
                        ICCompilerToolchain cToolchain = toolchainService.GetCCompilerToolchain(toolchainName, toolchainFlavour);
                        if (cToolchain != null)
                        {
                            if (!string.IsNullOrEmpty(cToolchain.Compiler.SupportedOutputFileExtension))
                            {
                                outputFileExtensions.Add(cToolchain.Compiler.SupportedOutputFileExtension);
                            }

                            if (!string.IsNullOrEmpty(cToolchain.Assembler.SupportedOutputFileExtension))
                            {
                                outputFileExtensions.Add(cToolchain.Assembler.SupportedOutputFileExtension);
                            }
                        }
                    }
                    else
                    {
                        ICppCompilerToolchain cppToolchain = toolchainService.GetCppCompilerToolchain(toolchainName, toolchainFlavour);
                        if (cppToolchain != null)
                        {
                            if (!string.IsNullOrEmpty(cppToolchain.CppCompiler.SupportedOutputFileExtension))
                            {
                                outputFileExtensions.Add(cppToolchain.CppCompiler.SupportedOutputFileExtension);
                            }

                            if (!string.IsNullOrEmpty(cppToolchain.Assembler.SupportedOutputFileExtension))
                            {
                                outputFileExtensions.Add(cppToolchain.Assembler.SupportedOutputFileExtension);
                            }
                        }
                    }
                }
            }

            // When no toolchain extension can be found, one default extension is returned so that
            // DeleteOutputFiles still has something to match.
            if (!outputFileExtensions.Any())
            {
                return new List<string> { Resources.DefaultOutputFileExtension };
            }

            return outputFileExtensions;
        }
        /// <summary>
        /// Deletes the output files.
        /// </summary>
        private void DeleteOutputFiles()
        {
            // Output is looked for first in a subfolder named after the active configuration, e.g.
            // ProjectFolder\Debug; if that folder does not exist the project folder itself is
            // cleaned.
            string directoryPath = ProjectFolder;

            //// outputFolder will be either ProjectFolder or below configuration folders
            string outputFolder = Path.Combine(directoryPath, _configurationManager.GetActiveConfigProperties().Name);

            ////If no active configuration present consider project folder as default
            if (!Directory.Exists(outputFolder))
            {
                outputFolder = directoryPath;
            }

            //// Get the extensions of the files that need to be deleted. .s and .h files are supposed to be saved.
            List<string> listExtensions = new List<string>();

            //// List of files that should not be deleted.
            List<string> listExclude = new List<string>() { "makedep.mk" };

            // Add the standard toolchain specific output files.
            listExtensions.AddRange(this.GetToolchainSpecificOutputFileExtensions());
            // Dependency files are deleted along with the toolchain outputs so the next build does
            // not reuse stale dependency data.
            listExtensions.Add(Resources.DefaultDependencyFileExtension);

            if (Directory.Exists(outputFolder))
            {
                ////Delete all the files (that don't hav .s and .h extension) form the configuration folder or project folder.
                DirectoryInfo[] subDirectories = new DirectoryInfo(outputFolder).GetDirectories("*.*", SearchOption.AllDirectories);
                this.DeleteFiles(new DirectoryInfo(outputFolder), listExtensions, listExclude);
                foreach (var subDirectory in subDirectories)
                {
                    this.DeleteFiles(subDirectory, listExtensions, listExclude);
                }
            }
        }

        /// <summary>
        /// Deletes the files in the specified directory info.
        /// </summary>
        /// <param name="di">The Di.</param>
        /// <param name="listextensions">The listextensions.</param>
        /// <param name="listexclude">The listexclude.</param>
        private void DeleteFiles(DirectoryInfo di, IEnumerable<string> listextensions, IEnumerable<string> listexclude)
        {
            foreach (FileInfo file in di.GetFiles())
            {
                // Extensions are compared with Contains on the raw FileInfo.Extension, so the
                // match is case sensitive and includes the leading dot, e.g. ".o".
                if (listextensions.Contains(file.Extension) && !listexclude.Contains(file.Name))
                {
                    file.Delete();
                }
            }
        }

        public override void PrepareBuild(string config, bool cleanBuild)
        {
            // The output directory must exist before the build starts, whether or not the build is
            // clean.
            PackageUtilities.EnsureOutputPath(this.GetProjectProperty("OutputDirectory"));

            // If clean build, then output of the build is already deleted, So obviously it would be build
            // instead of up to date
            if (!cleanBuild)
            {
                base.PrepareBuild(config, cleanBuild);
            }
        }

        /// <summary>
        /// Return the build logger for this kind of project.
        /// </summary>
        /// <param name="output">Ouput pane in which to add messages.</param>
        /// <param name="hierarchy">Hierarchy that is being built.</param>
        /// <returns>Instance of c# build logger.</returns>
        protected override Logger GetBuildLogger(IVsOutputWindowPane output, IVsHierarchy hierarchy)
        {
            string outputDirectory = this.GetProjectProperty("OutputDirectory");
            // The toolchain is updated before its name, flavour and language are read, so the
            // logger gets current values.
            this.UpdateToolchain();
            string toolChainName = this.GetProjectProperty(ProjectFileConstants.ToolchainName);
            string toolchainFlavour = this.GetProjectProperty(ProjectFileConstants.ToolchainFlavour);
            string language = this.GetProjectProperty(ProjectFileConstants.Language);

            return new AvrGccBuildLogger(output, this.TaskProvider, hierarchy, outputDirectory, toolChainName, toolchainFlavour, language);
        }

        protected override int QueryStatusOnNode(Guid guidCmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (guidCmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
            {
                switch (cmd)
                {
                    case 293: // Add project reference
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;
                    case 297: // Paste
                        return this.SetPasteMenuState(ref result);
                    case 298: // Copy
                        string outputType = this.GetProjectProperty(ProjectFileConstants.OutputType);
                        result |= QueryStatusResult.SUPPORTED;
                        // Copy is always supported, but it is enabled only for static library
                        // projects and is hidden otherwise.
                        if (outputType == "StaticLibrary")
                        {
                            result |= QueryStatusResult.ENABLED;
                        }
                        else
                        {
                            result |= QueryStatusResult.INVISIBLE;
                        }

                        return VSConstants.S_OK;
                }
            }

            return base.QueryStatusOnNode(guidCmdGroup, cmd, pCmdText, ref result);
        }

        private int SetPasteMenuState(ref QueryStatusResult result)
        {
            if (ReferenceCopyState.IsValidCopyState())
            {
                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
            }
            else
            {
                // Paste stays supported but is hidden until a valid library has been copied.
                result |= QueryStatusResult.INVISIBLE | QueryStatusResult.SUPPORTED;
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Get the language object for this project.
        /// </summary>
        internal AvrGccLanguage Language
        {
            get
            {
                // The language object is created on first use and cached; it is not rebuilt if the
                // Language property changes later.
                if (_language == null)
                {
                    this.SetLanguage();
                }

                return _language;
            }
        }

        /// <summary>
        /// Handles the add reference
        /// </summary>
        public void PasteLibrary()
        {
            if (ReferenceCopyState.IsProjLib)
            {
                // Pasting a project library into its own project is refused with a message box, so
                // a project never references itself this way.
                if (ReferenceCopyState.ProjGuid == this.ProjectIDGuid)
                {
                    System.Windows.Forms.MessageBox.Show("Target project and source(lib) are same");
                    return;
                }
                AddReference.ProjectReference projectReference = new AddReference.ProjectReference();
                projectReference.Guid = ReferenceCopyState.ProjGuid;
                projectReference.Name = ReferenceCopyState.LibName;
                projectReference.Path = ReferenceCopyState.LibPath;
                List<AddReference.ProjectReference> referenceProjectList = new List<AddReference.ProjectReference>();
                referenceProjectList.Add(projectReference);
                this.PersistProjectReferenceNodes(referenceProjectList);
            }
            else
            {
                // A toolchain library is pasted as a library name plus search path into every
                // configuration.
                ToolchainLibrary library = new ToolchainLibrary(ReferenceCopyState.LibName, ReferenceCopyState.LibPath);
                this.ModifyAssemblyReferences(new List<ToolchainLibrary>() { library }, LibraryAction.Add);
            }
        }

        #region command processing
        /// <summary>
        /// Executes a command on the hierarchy node.
        /// </summary>
        /// <param name="guidCmdGroup">Command GUID.</param>
        /// <param name="cmd">Command ID.</param>
        /// <param name="nCmdexecopt">nCmdexecopt.</param>
        /// <param name="pvaIn">pvaIn.</param>
        /// <param name="pvaOut">pvaOut.</param>
        /// <returns>VSConstants.S_OK if execute, VSConstants.S_FALSE otherwise.</returns>
        protected override int ExecCommandOnNode(Guid guidCmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (guidCmdGroup == AvrGccMenus.GuidAvrGccCmdSet)
            {
                switch (cmd)
                {
                    case 293: // Add project reference
                        return this.AddProjectReference();
                    case 297: // Paste
                        this.PasteLibrary();
                        return VSConstants.S_OK;
                    case 298: // Copy
                        this.CopyAsLibrary();
                        return VSConstants.S_OK;
                }
            }

            return base.ExecCommandOnNode(guidCmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        /// <summary>
        /// Copies As Library
        /// </summary>
        private void CopyAsLibrary()
        {
            // Get the absolute path of the csproj file of library that is currently selected in the solution explorer
            // Convert it to relative path before copying
            string absolutePathOfLibrary = this.FileName;
            DTE dte = ShellServices.DTE();
            // The copied path is relative to the solution directory, the same base used by
            // GetAllAvailableProjectReferences, so paste builds the same kind of reference as the
            // Add Reference window.
            string solutionDirectory = Path.GetDirectoryName(dte.Solution.FullName);
            string relativePath = this.GetRelativePath(absolutePathOfLibrary, solutionDirectory + Path.DirectorySeparatorChar);
            this.SetAsRecentlyCopiedReference(this.ProjectName, relativePath, this.ProjectIDGuid, true);
        }

        /// <summary>
        /// Execute the given command id.
        /// </summary>
        /// <param name="cmdGroup">Command Group GUID.</param>
        /// <param name="cmdId">Command identifier.</param>
        /// <param name="cmdExecOpt">Options for executing the command.</param>
        /// <param name="vaIn">Pointer to input arguments.</param>
        /// <param name="vaOut">Pointer to command output arguments.</param>
        /// <param name="commandOrigin">Origin of the command.</param>
        /// <param name="handled">Is command handled?</param>
        /// <returns>HResult.</returns>
        protected override int ExecCommandIndependentOfSelection(Guid cmdGroup, uint cmdId, uint cmdExecOpt, IntPtr vaIn, IntPtr vaOut, CommandOrigin commandOrigin, out bool handled)
        {
            return base.ExecCommandIndependentOfSelection(cmdGroup, cmdId, cmdExecOpt, vaIn, vaOut, commandOrigin, out handled);
        }

        /// <summary>
        /// Create the node properties for the project.
        /// </summary>
        /// <returns>Project automation properties.</returns>
        protected override NodeProperties CreatePropertiesObject()
        {
            return new AvrGccProjectAutomationProperties(this);
        }

        /// <summary>
        /// This methods handles commands when multiple items can be selected.
        /// </summary>
        /// <param name="cmdGroup">Command Group.</param>
        /// <param name="cmdId">Command Id.</param>
        /// <param name="cmdExecOpt">Command Mode.</param>
        /// <param name="vaIn">Pointer to Input args.</param>
        /// <param name="vaOut">Pointer to output args.</param>
        /// <param name="commandOrigin">Caller.</param>
        /// <param name="selectedNodes">List of selected nodes.</param>
        /// <param name="handled">Is handled.</param>
        /// <returns>HResult.</returns>
        protected override int ExecCommandThatDependsOnSelectedNodes(Guid cmdGroup, uint cmdId, uint cmdExecOpt, IntPtr vaIn, IntPtr vaOut, CommandOrigin commandOrigin, IList<HierarchyNode> selectedNodes, out bool handled)
        {
            // 265 is the compile command
            if (cmdGroup == AvrGccMenus.GuidAvrGccCmdSet && 265u == cmdId)
            {
                // handled is set to true here, but the base call below is still made and receives
                // the same out parameter, so its value decides what the caller finally sees.
                handled = true;
                this.CompileSelectedFiles(selectedNodes);
            }

            return base.ExecCommandThatDependsOnSelectedNodes(cmdGroup, cmdId, cmdExecOpt, vaIn, vaOut, commandOrigin, selectedNodes, out handled);
        }

        /// <summary>
        /// Saves the save.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>VSConstants.S_OK</returns>
        public override int SaveCompleted(string filename)
        {
            //// Check whether ForceReCompile option is true or not and accordingly delete the output file.
            this.CheckForceReCompileOption();
            return base.SaveCompleted(filename);
        }

        /// <summary>
        /// Gets the project properties of current project.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetAllProjectProperties()
        {
            return this.BuildProject.AllEvaluatedProperties.Select(prop => { return new KeyValuePair<string, string>(prop.Name, prop.EvaluatedValue); });
        }

        /// <summary>
        /// Gets the configuration manager of the project.
        /// </summary>
        public override Management.ConfigurationManager ConfigurationManager
        {
            get { return _configurationManager; }
        }

        /// <summary>
        /// Gets the value used to determine software framework support.
        /// </summary>
        public override bool IsSoftwareFrameworkSupported
        {
            get
            {
                return true;
            }
        }

        #endregion

        /// <summary>
        /// Gets the name of the legacy toolchain that was default in previous versions of the
        /// Teltarex Studio product.
        /// </summary>
        /// <returns>The legacy toolchain name.</returns>
        public override string GetLegacyToolchainName()
        {
            string deviceName = this.GetProjectProperty("avrdevice");
            var deviceService = ATServiceProvider.DeviceService;
            if (deviceService != null)
            {
                var device = deviceService.GetDeviceFromName(deviceName);
                // This assumes the device name resolves; a device that is not found is not checked
                // before use here.
                Platforms platform = deviceService.GetPlatform(device.Name);
                if (platform.ToString().Equals(Platforms.AVR32.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return "com.Teltarex.AVRGCC32";
                }

                if (platform.ToString().Equals(Platforms.AVR8.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return "com.Teltarex.AVRGCC8";
                }
            }

            // Reached when there is no device service or the device is on neither known platform.
            throw new NotImplementedException("There is no default mechanism to find a preferred toolchain for a project.");
        }

        /// <summary>
        /// Adds the Language property to the project.
        /// </summary>
        public override void AddLanguageProperty()
        {
            // The C default is written only when the property is missing or empty, so an existing
            // value is never overwritten.
            if (string.IsNullOrEmpty(this.GetProjectProperty(ProjectFileConstants.Language)))
            {
                this.SetProjectProperty(ProjectFileConstants.Language, ProjectFileValue.C);
            }
        }

        /// <summary>
        /// Consructs the full name of the file node
        /// </summary>
        /// <param name="avrGccFileNode">The file node</param>
        /// <returns>The full name</returns>
        private string ConstructFullFileName(FileNodeEx avrGccFileNode)
        {
            HierarchyNode nodeWithPath = avrGccFileNode;

            // if a file is a link, ConstructFullFileName returns the combination of its projectPath and
            // the linkPath instead of its fileName
            string link = avrGccFileNode.ItemNode.GetMetadata(ProjectFileConstants.Link);
            string linkPath = String.Empty;
            if (!String.IsNullOrEmpty(link))
            {
                linkPath = Path.GetDirectoryName(link);
            }

            // A linked file's path is its link folder plus file name, or just the file name when
            // the link has no folder; other files are made relative to the project folder.
            var projectRelativeFilePath = avrGccFileNode.IsLink()
                                        ? (!String.IsNullOrEmpty(linkPath) ? Path.Combine(linkPath, avrGccFileNode.FileName) : avrGccFileNode.FileName)
                                        : (this.ProjectFolder + @"\").MakeRelative(nodeWithPath.Url);

            // Each name is wrapped in double quotes so paths with spaces survive as one argument,
            // e.g. "src\my file.c".
            return String.Format(QuotedFormat, projectRelativeFilePath);
        }

        /// <summary>
        /// For each selected node compile file using avrgcc.
        /// </summary>
        /// <param name="selectedNodes">List of the selected nodes.</param>
        private void CompileSelectedFiles(IList<HierarchyNode> selectedNodes)
        {
            // Ignore if no file is selected
            if (selectedNodes.Count == 0)
            {
                return;
            }

            // Aggregate seeds with null, so the result starts with a space before the first quoted
            // name, e.g. two files give " \"src\\a.c\" \"b.c\"". Nodes that are not FileNodeEx are
            // dropped, so a selection with no file nodes yields null rather than an empty string.
            var selectedFilesFullNames = selectedNodes.OfType<FileNodeEx>().Aggregate<FileNodeEx, string>(null, (current, fileNode) => current + " " + this.ConstructFullFileName(fileNode));

            // The file list goes to the build as the global property "SelectedFiles"; it is set
            // before the build is queued so the "Compile" target sees it. It stays set on the
            // build project after this call returns.
            this.BuildProject.SetGlobalProperty("SelectedFiles", selectedFilesFullNames);

            // Build this node
            IVsOutputWindowPane windowPane = VsShellUtilities.GetOutputWindowPane(this.Site, VSConstants.GUID_BuildOutputWindowPane);
            windowPane.SetName("Build");
            // Sources and the project are saved first so the compile works on what is in the
            // editors, not on older content on disk.
            this.SaveProjectAndSourceFiles();
            this.BuildAsync(this, "Compile", windowPane);
        }

        /// <summary>
        /// Builds the given target of the project on a thread pool thread.
        /// </summary>
        private void BuildAsync(ProjectNode projectNode, string target, IVsOutputWindowPane windowPane)
        {
            // The logger and pane are set up on the calling thread, before the build is queued, so
            // output written by the build lands in a cleared, visible pane.
            SetOutputLogger(windowPane);
            windowPane.Activate(); // Bring the pane into view
            windowPane.Clear();

            // The build is performed on a secondary thread so the VS UI (this code) should
            // never block on the build. IOW, it is intentional that no joinableTaskContext
            // is provided to the thread instance created in this method.
            try
            {
                // Showing the output window is best effort: the environment option is read only
                // when _dte is set, and any failure, including a value that bool.Parse rejects, is
                // swallowed below.
                if (_dte != null)
                {
                    EnvDTE.Properties properties = _dte.get_Properties("Environment", "ProjectsAndSolution");
                    if (properties != null)
                    {
                        EnvDTE.Property outputProperty = properties.Item("ShowOutputWindowBeforeBuild");
                        if (outputProperty != null && bool.Parse(outputProperty.Value.ToString()))
                        {
                            _dte.ExecuteCommand("View.Output", string.Empty);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Not being able to show the output window is not critical, so it is ignored.
            }

            // Build runs on a thread pool thread, so this method returns at once and the UI does
            // not wait for the build; any exception thrown by Build is not caught here.
            ThreadPool.QueueUserWorkItem(state =>
            {
                projectNode.Build(target, windowPane);
            });
        }

        /// <summary>
        /// Sets the language based on the language property value.
        /// </summary>
        private void SetLanguage()
        {
            string language = this.GetProjectProperty(ProjectFileConstants.Language);

            if (string.IsNullOrEmpty(language))
            {
                // A project with no Language property cannot get a language object;
                // AddLanguageProperty sets C as the default for such projects.
                throw new Exception(Resources.CouldNotGetLanguageFromProjectProperties);
            }

            // Any value other than the C++ value, including an unrecognised one, selects the C
            // language.
            if (language == ProjectFileValue.CPP)
            {
                _language = new AvrGccCppLanguage();
            }
            else
            {
                _language = new AvrGccCLanguage();
            }

            // The toolchain is brought up to date before its name and flavour are copied into the
            // language object.
            this.UpdateToolchain();
            _language.ToolchainName = this.GetProjectProperty(ProjectFileConstants.ToolchainName);
            _language.ToolchainFlavour = this.GetProjectProperty(ProjectFileConstants.ToolchainFlavour);
        }

        #region IVsFilterAddProjectItemDlg2 methods
        /// <summary>
        /// Filters list item by category.
        /// </summary>
        /// <param name="rguidProjectItemTemplates">Project template GUID.</param>
        /// <param name="pszCategoryName">Category name.</param>
        /// <param name="pfFilter">Flag to set filter true or not.</param>
        /// <returns>S_OK if succeeds else corresponding error code.</returns>
        public int FilterListItemByCategory(ref Guid rguidProjectItemTemplates, string pszCategoryName, out int pfFilter)
        {
            // Initialize pfFilter to 0 in all the cases
            pfFilter = 0;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Filter list item by localizedname. 
        /// </summary>
        /// <param name="rguidProjectItemTemplates">Project template GUID.</param>
        /// <param name="pszLocalizedName">Localized name.</param>
        /// <param name="pfFilter">Flag true or not.</param>
        /// <returns>S_OK if succeeds else corresponding error code.</returns>
        public int FilterListItemByLocalizedName(ref Guid rguidProjectItemTemplates, string pszLocalizedName, out int pfFilter)
        {
            // Initialize pfFilter to 0 in all the cases
            pfFilter = 0;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Filter list item by template file.
        /// </summary>
        /// <param name="rguidProjectItemTemplates">Project template GUID.</param>
        /// <param name="pszTemplateFile">Template file.</param>
        /// <param name="pfFilter">Flag true or not.</param>
        /// <returns>S_OK if succeeds else corresponding error code.</returns>
        public int FilterListItemByTemplateFile(ref Guid rguidProjectItemTemplates, string pszTemplateFile, out int pfFilter)
        {
            // Only the template file filter does real work; templates the language excludes are
            // hidden, and the other filters never hide anything.
            bool fExclude = Language.IsItemTemplateExcluded(pszTemplateFile);

            pfFilter = fExclude ? 1 : 0;

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Filter tree item by category.
        /// </summary>
        /// <param name="rguidProjectItemTemplates">Project template GUID.</param>
        /// <param name="pszCategoryName">Category name.</param>
        /// <param name="pfFilter">Flag true to filter.</param>
        /// <returns>S_OK if succeeds else corresponding error code.</returns>
        public int FilterTreeItemByCategory(ref Guid rguidProjectItemTemplates, string pszCategoryName, out int pfFilter)
        {
            // Initialize pfFilter to 0 in all the cases
            pfFilter = 0;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Filter tree item by localizedName.
        /// </summary>
        /// <param name="rguidProjectItemTemplates">Project templates GUID.</param>
        /// <param name="pszLocalizedName">Localized name.</param>
        /// <param name="pfFilter">Flag to filter if true.</param>
        /// <returns>S_OK if succeeds else corresponding error code.</returns>
        public int FilterTreeItemByLocalizedName(ref Guid rguidProjectItemTemplates, string pszLocalizedName, out int pfFilter)
        {
            // Initialize pfFilter to 0 in all the cases
            pfFilter = 0;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Filter tree item by template directory.
        /// </summary>
        /// <param name="rguidProjectItemTemplates">Project template GUID.</param>
        /// <param name="pszTemplateDir">Template directory.</param>
        /// <param name="pfFilter">Flag to filter if true.</param>
        /// <returns>S_OK if succeeds else corresponding error code.</returns>
        public int FilterTreeItemByTemplateDir(ref Guid rguidProjectItemTemplates, string pszTemplateDir, out int pfFilter)
        {
            // Initialize pfFilter to 0 in all the cases
            pfFilter = 0;
            return VSConstants.S_OK;
        }
        #endregion

        /// <summary>
        /// Method to launch a URL in the default system browser in VS
        /// </summary>
        private static void launchWebLink(string location)
        {
            const string sExecuteCommandName = "View.WebBrowser";

            // Extra set of quotes is intentional for long URLs
            string sCommandData = "\"" + location + "\"";
            DTE dte = ShellServices.DTE();
            if (dte != null)
            {
                dte.ExecuteCommand(sExecuteCommandName, sCommandData);
            }
        }
    }
}
