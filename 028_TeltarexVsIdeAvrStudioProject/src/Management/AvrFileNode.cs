namespace Teltarex.VsIde.AvrStudio.Project.Management {
    using System.Collections.Generic;
    using Microsoft.Build.Construction;
    using Microsoft.Build.Execution;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.Project;
    using System;
    using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.OLE.Interop;
	using MSBuild = Microsoft.Build.Evaluation;
	using System.IO;

    using System.Windows.Forms.Design;
	using IServiceProvider			            = System.IServiceProvider;
	using ErrorHandler				            = Microsoft.VisualStudio.ErrorHandler;
    using VsSolution                            = Microsoft.VisualStudio.Shell.Interop.IVsSolution;
    using VSConstants                           = Microsoft.VisualStudio.VSConstants;
    using VsShellUtilities                      = Microsoft.VisualStudio.Shell.VsShellUtilities;
	using VsCommands2K							= Microsoft.VisualStudio.VSConstants.VSStd2KCmdID;
	using VsMenus2                              = Microsoft.VisualStudio.Project.VsMenus;
	using OleConstants                          = Microsoft.VisualStudio.OLE.Interop.Constants;
	//using OleMenus			                    = Microsoft.VisualStudio.Shell.Interop.OLEMenuItems;
	using ProjectElement                        = Microsoft.VisualStudio.Project.ProjectElement;
using System.Reflection;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Project.Automation;

using TextManager = Microsoft.VisualStudio.TextManager.Interop;
using System.Collections.Generic;
using Teltarex.VsIde.Builder;
using Microsoft.Win32;
using System.Windows.Forms;
using EnvDTE;
using System.Linq;
using System.Drawing;
using Microsoft.VisualStudio.ComponentModelHost;
using global::ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;

	
    
    public abstract class AvrFileNode : FileNodeEx {
		private static Dictionary<string,Icon> iconlist = new Dictionary<string, Icon>();

		//used to return icons in picked file type 
		private static Icon GetIcon(string filetype)
		{
			// Icons are created once per extension and cached in a static dictionary shared by
			// every file node, so repeated tree repaints reuse the same Icon objects.
			if(iconlist.ContainsKey(filetype))
				return iconlist[filetype];
			// Only .c, .cpp, .asm and .h have embedded icons; any other extension returns null and
			// is not cached, so the caller falls back to the base icon.
			switch(filetype)
			{
				case ".c": 
				  iconlist[filetype] = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Teltarex.VsIde.AvrStudio.Project.Management.Resources.c.ico"));
					break;
				case ".cpp": 
					iconlist[filetype] = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Teltarex.VsIde.AvrStudio.Project.Management.Resources.cpp.ico"));
					break;
				case ".asm": 
					iconlist[filetype] = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Teltarex.VsIde.AvrStudio.Project.Management.Resources.asm.ico"));
					break;
				case ".h": 
					iconlist[filetype] = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Teltarex.VsIde.AvrStudio.Project.Management.Resources.h.ico"));
					break;
				default : return null;
			}
			return iconlist[filetype];
			
		}

        #region ctor
		/// <summary>
		/// Constructor for the FileNode
		/// </summary>
		/// <param name="root">Root of the hierarchy</param>
		/// <param name="element">Associated project element</param>
		protected AvrFileNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
			 // A change of item type, e.g. from None to Compile, changes which icon applies, so
			 // the shell is told to query the icon again.
			 ItemNode.ItemNameChanged += new EventHandler<EventArgs>(ItemNode_ItemNameChanged);
		}
        #endregion

		private void ItemNode_ItemNameChanged(object sender, EventArgs e)
		{
			// The icon index is what changes when the item name changes, so only that property is
			// raised.
			OnPropertyChanged(this, (int)__VSHPROPID.VSHPROPID_IconIndex, 0);
		}

		public string EvaluatedInclude 
		{ 
			get {
				return ItemNode.Item.EvaluatedInclude;
			}
		}

		public override int ImageIndex
		{
			get
			{
				// Getting iconhandles here can cause infinite recursion, since getting the icon handles will trigger
				// our ourselves. By returning the predefined icons here, we avoid the recursion while getting
				// the icon handle. See GetIconHandle() for the actual implementation of icon handles for this node.
				if (ItemNode.ItemName == "None" && IsValidCompilableItem())
					return (int)IconIndex.CompileCandidate;

				// Returning -1 makes the shell call GetIconHandle, where the provider supplies the
				// actual handle.
				var extensionIconProviders = GetExtensionIconProviders();
				// Any() on its own is redundant with the second test, but it keeps an empty
				// provider list from reaching the lambda.
				if (extensionIconProviders.Any() && extensionIconProviders.Any(extensionIconProvider => extensionIconProvider.HasValidFileIcon(this, false)))
					return -1;	// Return -1 to say we want to return custom icons

				return base.ImageIndex;    // Get default file icons
			}
		}

        /// <summary>
		/// Called by the shell to get the handle to the icon to use for this node in the treeview.
		/// GetIconHandle() overload is called by our AvrFileNode::ImageIndex virtual function
		/// to start building up the icon cache. Accessing the ImageIndex can trigger another
		/// call to GetIconHandle() so care must be taken to bypass our check, otherwise there would
		/// be infinite recursion.
		/// </summary>
		/// <param name="open">Set to true if you want the open icon</param>
		/// <returns>The HIMAGELIST icon to be used</returns>
		public override object GetIconHandle(bool open)
		{
			// Providers are fetched before the compile-candidate check, so a missing component
			// model service throws even for nodes that would return the candidate icon.
			var extensionIconProviders = GetExtensionIconProviders();

			// The compile-candidate icon wins over extension providers and built-in icons,
			// matching the order in ImageIndex.
			if (ItemNode.ItemName == "None" && IsValidCompilableItem())
			    return this.ProjectMgr.ImageHandler.GetIconHandle((int)IconIndex.CompileCandidate);

			// The first provider that reports a valid icon and returns a non-null handle is used;
			// a null handle moves on to the next provider.
			if (extensionIconProviders.Any())
			{
				foreach (IIconProvider iconProvider in extensionIconProviders)
				{
                    if (iconProvider.HasValidFileIcon(this, false))
					{
						object iconHandle = iconProvider.GetFileIconHandle(this, false);
						if (iconHandle != null)	// Get the icon override
							return iconHandle;
					}
				}
			}
						
            //use our custom Icons for files
            Icon icon = GetIcon(System.IO.Path.GetExtension(FileName));

			// An extension with no embedded icon gives null here, and the base handler picks the
			// default icon.
			if( icon != null)
			{
				return icon.Handle;
			}

			// Fall back to the default handler
			return base.GetIconHandle(open);
		}



		private static IEnumerable<IIconProvider> GetExtensionIconProviders()
		{
			var serviceProvider = ATServiceProvider.GetService<SComponentModel, IComponentModel>();

			// Without the component model service no icon can be resolved, so this throws rather
			// than returning an empty list; both icon paths propagate the exception.
			if (serviceProvider == null)
				throw new InvalidOperationException("Unable to get the component model service. Toolchain Provider cannot be initialized");

			return serviceProvider.GetExtensions<IIconProvider>();
		}

        public ICollection<ProjectMetadataElement> Metadata
        {
            get
            {
                return ItemNode.Item.Xml.Metadata;
            }
        }

        public ProjectMetadataElement AddMetadata(string name, string value)
        {
            return ItemNode.Item.Xml.AddMetadata(name, value);
        }

        protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            // Items can't be deleted or removed while a build runs or the debugger is active,
            // whatever the operation.
            if (ProjectMgr.BuildInProgress || DebugMenuCommandManager.IsDebuggingMode())
            {
                return false;
            }

            // Deleting from disk is always allowed outside build and debug, even for linked items,
            // before the base rules are consulted.
            if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage)
            {
                return true;
            }
            else if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_RemoveFromProject && IsLink())
            {
                // This is a work-around to make sure that 'Remove' menu
                // is disabled when the user right-clicks the file which
                // is a link to another one in the tree.
                return false;
            }
            else
            {
                // Other operations, including Remove on files that aren't links, follow the base
                // file node rules.
                return base.CanDeleteItem(deleteOperation);
            }
        }

        protected override bool DisableCmdInCurrentMode(Guid commandGroup, uint command)
        {
            // Refresh Toolbox has no meaning for source files in this project type, so it is
            // disabled on file nodes.
            if (commandGroup == CommonVsCommandIds.RefreshToolboxCommandId.Guid && command == CommonVsCommandIds.RefreshToolboxCommandId.ID)
            {
                return true; // Disable refresh toolbox.
            }

            return base.DisableCmdInCurrentMode(commandGroup, command);
        }

        public void RefreshIcon()
        {
            this.OnPropertyChanged(this, (int)__VSHPROPID.VSHPROPID_IconIndex, 0);
        }

        /// <summary>
        /// A file is a compile candidate only when the toolchain service is up and the subclass
        /// accepts its extension for the project's toolchain, flavour and language.
        /// </summary>
        private bool IsValidCompilableItem()
        {
            // Note: Custom, i.e. external, Make Projects are not compilable.
            string toolchainName = ProjectMgr.GetProjectProperty("ToolchainName");

            // If the toolchain service has not been initialised then we bug out early
            // This may happen when a project is loaded directly at start up time without Studio itself being loaded.
            if (ATServiceProvider.ToolchainService == null)
                return false;

            //Get the language property
            string language = ProjectMgr.GetProjectProperty("Language");
            // Any of these three properties may be null or empty; IsSupportedExtension receives
            // them unchanged.
            string toolchainFlavour = ProjectMgr.GetProjectProperty("ToolchainFlavour");
            return IsSupportedExtension(toolchainName, toolchainFlavour, language);
        }

        // Returns whether the sourcecode file has a valid extension for the given toolchain, which makes it a valid compile candidate.
        // Is used to display an overlay for valid compile candidates in the project tree
        protected virtual bool IsSupportedExtension(string toolchainName, string toolchainFlavour, string language)
        {
            // The base class marks no file as a compile candidate; subclasses decide per
            // toolchain.
            return false;
        }

        internal bool OpenFile()
        {
            // The result is true when Open does not return S_OK, i.e. true means the open failed.
            return ((FileDocumentManager)GetDocumentManager()).Open(false, false, WindowFrameShowAction.Show) != VSConstants.S_OK;
        }

    }


    /// <summary>
    /// Responsible of creating all path  from the root to file path, from root => file 
    /// Introduce a new tree node structure with parent value and list of children:
    /// Input: All file paths  existing within the project:
    ///  c:\\proj1\bin\debug\bin1.exe
    /// c:\\proj1\bin\debug\bin2.exe
    /// c:\\proj1\bin\debug\file1.exe
    /// c:\\proj1\bin\debug\file2.exe
    /// c:\\proj1\bin\debug\file3.exe
    /// c:\\proj1\bin\debug\file4.exe
    /// c:\\proj1\bin\debug\file5.exe
    /// c:\\proj1\bin\debug\file6.exe
    /// c:\\proj1\bin\release\file7.exe
    /// c:\\proj1\bin\release\file8.exe
    /// c:\\proj1\bin\release\file9.exe
    /// c:\\proj1\bin\release\file10.exe
    /// c:\\proj1\bin\temp\file55.exe
    /// c:\\proj1\bin\obj\file56.exe
    /// e:\\test\dll.dll
    /// e:\\test\build\test5.txt
    /// e:\\test\build\debuge.exe
    /// c:\\Windows\Sytem\sys1.dll
    /// Output:
    /// Node Value == c:\\proj1\bin
    ///     Parent node value: c:\\proj1\bin
    ///     Child: c:\\proj1\bin\debug
    ///     Child: c:\\proj1\bin\release
    ///     Child: c:\\proj1\bin\obj
    ///     Child: c:\\proj1\bin\temp
    ///     
    ///     Node Value == c:\\proj1\bin\debug
    ///     Parent: c:\\proj1\bin\debug
    ///     Node child: c:\\proj1\bin\debug\bin1.exe
    ///     Node child: c:\\proj1\bin\debug\bin2.exe
    ///     Node child: c:\\proj1\bin\debug\file1.exe
    ///     Node child: c:\\proj1\bin\debug\file2.exe
    ///     Node child: c:\\proj1\bin\debug\file3.exe
    ///     Node child: c:\\proj1\bin\debug\file4.exe
    ///     Node child: c:\\proj1\bin\debug\file5.exe
    ///     Node child: c:\\proj1\bin\debug\file6.exe
    ///     
    ///     Note: Parent node with only one child is not an interesting folder to display to the user, 
    ///     it will be optimal to use the parent node of this  node + the child node as a root folder
    ///             +Root folder as of now
    ///          -c:\\proj1\bin_debug
    ///          ---bin1.exe
    ///          ---bin2.exe
    ///          ---file.exe
    ///          ---file2.exe
    ///          ---file3.exe
    ///          ---file4.exe
    ///          ---file5.exe
    ///          ---file6.exe
    /// </summary>
    public class AvrFilePathTree
    {
        /// <summary>
        /// Sentinel value of the tree root; GetOptimizedRoot stops climbing when it reaches a node
        /// with this value.
        /// </summary>
        private const string ROOT_NODE = "RootNode";

        readonly TreeNode<string> FilePathTree;

        readonly RootFolderCreationPattern _rootSearchPattern;

        private delegate void DisplayMessage(string message);

        /// <summary>
        /// Constructor: Expect paths in the form c:\\folder1\\folder2\\file1
        /// </summary>
        /// <param name="listFilePaths"> List of absolute file paths</param>
        public AvrFilePathTree(IEnumerable<string> listFilePaths, RootFolderCreationPattern rootSearchPattern)
        {
            // Every absolute path hangs below this one synthetic root, so paths on different
            // drives share one tree.
            FilePathTree = new TreeNode<string>(ROOT_NODE);
            _rootSearchPattern = rootSearchPattern;
            CreateProjectSourceTree(listFilePaths);
        }

        /// <summary>
        /// Try to define the optimal root folder for the passed in file belonging to an advanced Action file or a folder
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public string GetRootFolder(string filePath)
        {                
            string  rootFolder = String.Empty;
            if (String.IsNullOrEmpty(filePath))
            {
                // Both null and empty paths throw here; the file path itself is passed as the
                // parameter name argument.
                throw new ArgumentNullException(filePath, "File from object file is not valid, it should contain absolute path");
            }
            
            //Cannot handle relative paths
            if (!Path.IsPathRooted(filePath))
            {
                // Relative paths give an empty root folder instead of an exception.
                return rootFolder;
            }

            switch (_rootSearchPattern)
            {
                case RootFolderCreationPattern.NoFolders:
                    // Each file is rooted at its own directory, e.g. c:\a\b\f.c gives c:\a\b.
                    rootFolder = Path.GetDirectoryName(filePath);
                    break;

                case RootFolderCreationPattern.MaintainOrginalFolderStructure:
                        // Use drive letter as optimal root?
                        rootFolder = Path.GetPathRoot(filePath);
                        if (!String.IsNullOrEmpty(rootFolder))
                        {
                            // Remove the last char from c:\\ to be c:
                            rootFolder = rootFolder.Substring(0, rootFolder.Length - 1);
                        }
                    break;

                case RootFolderCreationPattern.OptimizedRoot:
                    // Only this pattern uses the path tree built in the constructor.
                    rootFolder = GetOptimizedRoot(filePath);
                    break;

                // Any other pattern value falls back to the drive root, the same result as
                // MaintainOrginalFolderStructure.
                default:
                        //There can be cases that the file path is file is at the root of a drive _root_ e.g. "c:\\file.exe". In those cases we need
                        // to consider that the root is "c:"
                        rootFolder = Path.GetPathRoot(filePath);
                        if (!String.IsNullOrEmpty(rootFolder))
                        {
                            // Remove the last char from c:\\ to be c:
                            rootFolder = rootFolder.Substring(0, rootFolder.Length - 1);
                        }
                    break;
            }
            return rootFolder;
        }

        /// <summary>
        /// Tries to find the immediate parent path for the passed file path
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public string GetParentValue(string filePath)
        {
            return FilePathTree.GetParentValue(filePath);            
        }

        #region private functions

        /// <summary>
        /// Returns the TreeNode of the parent node of the node which refers to the passed in filepath
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public TreeNode<string> GetParentNode(string filePath)
        {
            return FilePathTree.GetParentNode(filePath);
        }

        /// <summary>
        /// Generates the FilePathTree from the list of physical paths in form such as: c:\\folder1\folder2\folderN\file
        /// </summary>
        /// <param name="listFilePath"></param>
        void CreateProjectSourceTree(IEnumerable<string> listFilePath)
        {
            foreach (string filePath in listFilePath)
            {
                // FileInfo normalises the path first, e.g. resolving ..\ segments, so equal files
                // map to the same tree nodes.
                IEnumerable<string> splitLList = SplitFilePath(new FileInfo(filePath).FullName);
                InsertIntoTree(splitLList);
            }
        }


        /// <summary>
        /// Splits the path into the growing paths of each of its parts, from the drive down to the file
        /// </summary>
        /// <param name="file">Absolute file path</param>
        static IEnumerable<string> SplitFilePath(string file)
        {
            var nodes = new List<string>();

            // Only backslash is split; a path using forward slashes would stay one segment.
            string[] folder = file.Split('\\');

            var currpath = string.Empty;
            // Each part adds a cumulative prefix, e.g. c:\a\f.c gives "c:", "c:\a", "c:\a\f.c";
            // the drive node has no trailing backslash.
            foreach (string dir in folder)
            {
                currpath = currpath + dir;
                nodes.Add(currpath);
                currpath +=@"\";               
            }
            return nodes;
        }



        /// <summary>
        /// Inserts into the tree the parts of the path
        /// </summary>
        /// <param name="splitLList">array of strings each a part of a path</param>
        void InsertIntoTree(IEnumerable<string> splitLList)
        {
            // The walk starts at the synthetic root each time, so the same prefix from a second
            // file reuses the existing node instead of adding a duplicate.
            TreeNode<string> node = FilePathTree;
            foreach (string item in splitLList)
            {
                TreeNode<string> result = node;
                FilePathTree.GetParentNode(node, item, ref result);
                node = result;
                // If the lookup did not land on a node with exactly this prefix, a new child is
                // created under the deepest match and becomes the next parent.
                if (node.ToString() != item)
                    node = node.AddChild(item);
            }
        }

        string GetOptimizedRoot(string filePath)
        {
            // The full list of root folders is rebuilt on every call, so each lookup costs a walk
            // over the whole tree.
            List<string> rootFolders = GetRootFolders();
            string rootFolder = String.Empty;
            TreeNode<string> result = null;

            // result is expected to be set by the lookup; if it stays null, the ToString call
            // throws.
            FilePathTree.GetParentNode(FilePathTree, filePath, ref result);
            rootFolder = result.ToString();

            // Climbs from the file's node towards the root until it meets a known root folder; if
            // none is found, the last value before RootNode is returned, typically the drive.
            while (true)
            {
                if (rootFolders.Contains(rootFolder))
                {
                    break;
                }
                result = result.GetParent();
                // Did we arrive to the RootNode value ?
                if (result == null || result.ToString() == ROOT_NODE)
                {
                    break;
                }
                rootFolder = result.ToString();                
            }
            return rootFolder;
        }

        /// <summary>
        /// Based on the tree strcuture go from the given node and identify the root folders which means path of folders that has more that one child or the path of a file.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public List<string> GetRootFoldersWithOptimizedRoot(TreeNode<string> node)
        {
            // Each child of the given node yields one root folder at most, except drive nodes,
            // which recurse and may yield several.
            LinkedList<TreeNode<string>> nodesList = node.GetChildren();
            List<string> rootFolders = new List<string>();
            foreach (TreeNode<string> childNode in nodesList)
            {
                TreeNode<string> nodeToMakeRoot = null;
                // Check if this child is a file, it wont have a node with more than one child
                if (!IsFile(childNode))
                {
                    //Find the path of consenuitve folder that are parents in the path till they have only one child
                    GetNodeWithMoreThanOneChild(childNode, ref nodeToMakeRoot);
                }
                if (nodeToMakeRoot != null)
                { 
                    string rootFolder = nodeToMakeRoot.ToString();
                    // A drive is never used as a root itself; its branches are searched for deeper
                    // roots instead.
                    if (IsADrive(rootFolder)) //this check ensures that the root is > than the drive
                    {
                        List<string> results = GetRootFoldersWithOptimizedRoot(nodeToMakeRoot);
                        rootFolders.AddRange(results);
                    }
                    else
                    {
                        rootFolders.Add(rootFolder);
                    }
                }
                else
                {
                    //This node is a file with no parents ever (child of root node as a file) or its parent has more than one child,  so find the first node with one child and a file, treat the parent of it as a root folder
                    nodeToMakeRoot = GetNodeWithFile(childNode);
                    if(nodeToMakeRoot!= null)
                    {
                        rootFolders.Add(nodeToMakeRoot.ToString());
                    }

                }
            }
            return rootFolders;
        }

        /// <summary>
        /// Defines if this path is the root drive e.g. path == c:\\
        /// </summary>
        /// <param name="folderAbsPath"></param>
        /// <returns></returns>
        private static bool IsADrive(string path)
        {
            // Path.GetPathRoot("c:") is "c:", which is how drive nodes without a trailing
            // backslash from SplitFilePath are recognised.
            var driveRoot = Path.GetPathRoot(path);
            if (path == driveRoot)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns a list of folder names that form the biggest root till each node, 
        /// e.g. folder which has more than 1 subFolder or has one file inside it        
        /// </summary>
        /// <returns>IEnumerable</returns>        
        public List<string> GetRootFolders()
        {
            List<string> rootFolders=new List<string>();
            switch (_rootSearchPattern)
            {
                case RootFolderCreationPattern.NoFolders:
                    // Only OptimizedRoot supports root folder lists; the other patterns throw.
                    throw new NotImplementedException();

                case RootFolderCreationPattern.MaintainOrginalFolderStructure:
                    throw new NotImplementedException();

                case RootFolderCreationPattern.OptimizedRoot:
                    rootFolders = GetRootFoldersWithOptimizedRoot(FilePathTree.Root);                    
                    break;

                default:
                    throw new NotImplementedException();
            }
            return rootFolders;
        }

        /// <summary>
        /// Given a node get the first child that contains one child and the child is a file, thats the root node
        /// </summary>
        /// <param name="currNode"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        static TreeNode<string> GetNodeWithFile(TreeNode<string> node)
        {
            TreeNode<string> Result = null;
            GetFirstNodeWithALeafNode(node, ref Result);
            // Check if we visited all nodes and could not find a node with a file, in that case return null
            if (Result != null)
            {
                // The parent of the first file found is the root folder; a node with no parent is
                // returned itself.
                if (Result.GetParent() != null)
                    Result = Result.GetParent();
            }
            return Result;
        }


        /// <summary>
        /// Given the node find the first node which has a file child and its parent has more than one child        
        /// </summary>
        /// <param name="currNode"></param>
        /// <param name="result"></param>
        static void GetFirstNodeWithALeafNode(TreeNode<string> currParent, ref TreeNode<string> result)
        {
            LinkedList<TreeNode<string>> childNodes = currParent.GetChildren();
            // A node with no children is a file, so it is itself the result.
            if (childNodes.Count == 0)
            {
                result = currParent;
                return;
            }
            foreach (TreeNode<string> child in childNodes)
            {
                // Identify if any of the children of this parents are files
                if (AvrFilePathTree.IsFile(child) == true)
                {
                    result = child;
                    return;
                }
            }
            // Parent has no file but descendents, so lets see if any of them is the root
            foreach (TreeNode<string> child in childNodes)
            {
                // result is never reset between siblings, and a leaf always sets it, so the first
                // child that is searched ends the loop.
                GetFirstNodeWithALeafNode(child, ref result);
                if (result != null)
                {
                    return;
                }
            }
            return;
        }


        /// <summary>
        /// Given a node find a the nodewith more that one child, that will be the root folder for it
        /// </summary>
        /// <param name="currNode"></param>
        /// <returns>string</returns>
        public void GetNodeWithMoreThanOneChild(TreeNode<string> currParent, ref TreeNode<string> result)
        {
            // Follows only-child links down; stops at the first node with no children or with two
            // or more.
            switch (currParent.GetChildren().Count)
            {
                case 0:
                    result = currParent;
                    break;
                case 1:
                    currParent = currParent.GetChild(0);
                    if (currParent != null)
                    {
                        // A single child that is a file leaves result unset (null), which the
                        // caller treats as a file-containing branch.
                        if (!IsFile(currParent))
                            GetNodeWithMoreThanOneChild(currParent, ref result);
                    }
                    break;
                default:
                    result = currParent;
                    break;
            }
            return;            
        }

        /// <summary>
        /// Given a node returns if that node is a file or not, we know for any node if it has no children then its a file
        /// </summary>
        /// <param name="currNode"></param>
        /// <returns>bool</returns>
        static bool IsFile(TreeNode<string> node)
        {
            // Leaf nodes are files, so an empty folder can't be told apart from a file here.
            return node.GetChildren().Count < 1 ? true : false;
        }
        #endregion
    }
}
