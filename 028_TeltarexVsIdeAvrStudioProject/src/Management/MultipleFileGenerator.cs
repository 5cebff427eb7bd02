using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using ExceptionCode = Microsoft.VisualStudio.VSConstants;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{

    /// <summary>
    /// Runs a generator that implements IVsMultipleFileGenerator. It writes one output file per
    /// supported extension beside the source item, and optionally one single-file output. The two
    /// flags below guard against re-entrant calls.
    /// </summary>
    public class MultipleFileGenerator : ISingleFileGenerator, IVsGeneratorProgress
    {
        #region fields

        /// <summary>
        /// True only while a QueryEditFiles call is in progress. It keeps a nested edit check from
        /// opening a second prompt.
        /// </summary>
        private bool gettingCheckoutStatus = false;

        /// <summary>
        /// True while InvokeGenerator is generating. A nested call during that time returns without
        /// generating.
        /// </summary>
        private bool runningGenerator = false;

        private Microsoft.VisualStudio.Project.ProjectNode projectMgr;

        #endregion

        #region ctors
        /// <summary>
        /// Constructor
        /// </summary>
        public MultipleFileGenerator(Microsoft.VisualStudio.Project.ProjectNode projectMgr)
        {
            this.projectMgr = projectMgr;
        }

        #endregion

        #region ISingleFileGenerator Members
        /// <summary>
        /// Reports error messages.
        /// After an IVsSingleFileGenerator has been called to generate code, it can call IVsGeneratorProgress.GenerateError 
        /// to report error messages to the project system, which will then feed them back to the user in the Task List window.
        /// </summary>
        /// <param name="warning">Nonzero if the message is a warning, or zero if the message is an error.</param>
        /// <param name="level">Error level. Valid levels are defined by each generator.</param>
        /// <param name="err">Text of the error message.</param>
        /// <param name="line">Line number the source file where the error occurred.</param>
        /// <param name="col">Column number the source file where the error occurred.</param>
        /// <returns>HRESULT</returns>
        public virtual int GeneratorError(int warning, uint level, string err, uint line, uint col)
        {
            // Every call returns E_NOTIMPL, and the message is not recorded here.
            return ExceptionCode.E_NOTIMPL;
        }

        /// <summary>
        /// Reports generate progress.
        /// An IVsSingleFileGenerator can call IVsGeneratorProgress.Progress during code generation to report on its progress.
        /// You can implement this method to update a progress bar as this method is called.
        /// </summary>
        /// <param name="complete">Number of tasks completed.</param>
        /// <param name="total">Total number of tasks to complete.</param>
        /// <returns>HRESULT</returns>
        public virtual int Progress(uint complete, uint total)
        {
            // Every call returns E_NOTIMPL, and progress is not shown.
            return ExceptionCode.E_NOTIMPL;
        }

        /// <summary>
        /// Runs custom tool of the specified item.
        /// </summary>
        /// <param name="document">Moniker to the document.</param>
        public virtual void RunGenerator(string document)
        {
            uint itemid = VSConstants.VSITEMID_NIL;
            IVsHierarchy hierarchy = this.projectMgr as IVsHierarchy;
            // A null moniker, or a project that is not an IVsHierarchy, does nothing.
            if (document != null && hierarchy != null)
            {
                // An unparsable moniker does nothing. The node is cast to FileNode, so a moniker
                // naming any other node type throws InvalidCastException.
                if (ErrorHandler.Succeeded(hierarchy.ParseCanonicalName(document, out itemid)))
                {
                    this.InvokeGenerator((Microsoft.VisualStudio.Project.FileNode)this.projectMgr.NodeFromItemId(itemid));
                }
            }
        }

        /// <summary>
        /// Executes the single file generator and adds the output to the specifed project and file node.
        /// </summary>
        /// <param name="fileNode">File node whose custom tool is run</param>
        protected internal virtual void InvokeGenerator(Microsoft.VisualStudio.Project.FileNode fileNode)
        {
            if (null == fileNode)
                throw new ArgumentNullException("fileNode");

            // Only nodes whose properties are SingleFileGeneratorNodeProperties carry a custom
            // tool. Any other node throws here.
            SingleFileGeneratorNodeProperties property = fileNode.NodeProperties as SingleFileGeneratorNodeProperties;
            if (null == property)
            {
                throw new InvalidOperationException();
            }
            // If there is no generator don't do anything
            string generator = property.CustomTool;
            if (string.IsNullOrEmpty(generator))
            {
                return;
            }
            string defaultNamespace = property.CustomToolNamespace;
            try
            {
                // Skip regeneration if there are recursive calls.
                if (!this.runningGenerator) 
                {
                    // General initialization
                    string itemFullPath = fileNode.GetMkDocument();
                    // Set before the generator is created, so any call back into InvokeGenerator
                    // during generation skips the work.
                    this.runningGenerator = true;
                    IVsSingleFileGenerator generatorObject;
                    int generatesDesignTimeSource, generatesSharedDesignTimeSource, useTempPEFlag;
                    // Creates the generator registered under the custom tool name for this project
                    // type. A failing HRESULT throws, and the finally still clears the flag.
                    ErrorHandler.ThrowOnFailure(new SingleFileGeneratorFactory(this.projectMgr.ProjectGuid, this.projectMgr.Site).CreateGeneratorInstance(generator, out generatesDesignTimeSource, out generatesSharedDesignTimeSource, out useTempPEFlag, out generatorObject));

                    IObjectWithSite site = generatorObject as IObjectWithSite;
                    if (site != null) 
                    {
                        // If the generator wants to be sited, offer it our service provider.
                        site.SetSite(fileNode.OleServiceProvider);
                    }

                    if (string.IsNullOrEmpty(defaultNamespace))
                    {
                        // We need to specify a namespace so get it from the directory
                        defaultNamespace = ComputeNamespace(itemFullPath);
                    }
                    // Only generators that implement IVsMultipleFileGenerator produce output. Any
                    // other generator leaves the project unchanged.
                    IVsMultipleFileGenerator multiFileGenerator = generatorObject as IVsMultipleFileGenerator;
                    if (null != multiFileGenerator)
                    {
                        IDictionary<string, string> names = multiFileGenerator.GetPreferredFileNames();
                        foreach (FileExtension fileExtension in multiFileGenerator.GetSupportedFileExtensions())
                        {
                            string ext = fileExtension.Name;
                            string preferredFileName;
                            // The generator's preferred name wins. Otherwise the extension is
                            // appended as is to the source base name, e.g. main.c with .h gives
                            // main.h, so the extension must include its dot.
                            if (names.ContainsKey(ext))
                            {
                                preferredFileName = names[ext];
                            }
                            else
                            {
                                preferredFileName = Path.GetFileNameWithoutExtension(fileNode.FileName) + ext;
                            }
                            // Checked before each write. A declined checkout throws and skips the
                            // remaining extensions.
                            VerifyDependentNodeEditStatus(fileNode, preferredFileName);
                            IVsTextStream srpTextStream = null;
                            // Reads the source once per extension, from the open editor buffer
                            // when there is one, else from disk.
                            string buildInput = this.GetBufferContents(itemFullPath, out srpTextStream);
                            //Invokes callback to generate outputBuffer from buildInput
                            string outputBuffer = fileExtension.GenerateCallBack.Invoke(itemFullPath, buildInput, defaultNamespace, this);
                            // UTF-8 encoding keeps every character, including those above 127.
                            byte[] outputBufferByte = (new System.Text.UTF8Encoding()).GetBytes(outputBuffer);
                            int outputBufferSize = outputBufferByte.Length;
                            this.UpdateGeneratedCodeFile(fileNode, outputBufferByte, outputBufferSize, preferredFileName);
                        }

                        // When enabled, the single-file output is written after all per-extension
                        // files.
                        if (multiFileGenerator.IsSingleFileCodeGenerationEnabled())
                        {
                            this.GenerateCodeForSingleFlie(multiFileGenerator, fileNode, itemFullPath, defaultNamespace);
                        }
                    }


                }
            }
            finally
            {
                // Cleared even when a step throws, so a failed run does not block later runs.
                this.runningGenerator = false;
            }
        }

        /// <summary>
        /// Runs the standard Generate path and writes its output beside the source as base name
        /// plus DefaultExtension.
        /// </summary>
        protected virtual void GenerateCodeForSingleFlie(IVsSingleFileGenerator generator, Microsoft.VisualStudio.Project.FileNode fileNode, string moniker, string customToolNamespace)
        {
            // Get the extension for the generated file
            string defaultExtension;
            ErrorHandler.ThrowOnFailure(generator.DefaultExtension(out defaultExtension));
            string generatedCodeFileName = Path.GetFileNameWithoutExtension(fileNode.FileName) + defaultExtension;
            VerifyDependentNodeEditStatus(fileNode, generatedCodeFileName);

            IVsTextStream srpStream;
            string bufferContents = this.GetBufferContents(moniker, out srpStream);

            uint generatedOutputPointerSize;
            IntPtr[] generatedCodeOutputPointer = new IntPtr[] { IntPtr.Zero };
            // Invoke the generator
            ErrorHandler.ThrowOnFailure(generator.Generate(moniker, bufferContents, customToolNamespace, generatedCodeOutputPointer, out generatedOutputPointerSize, this));

            byte[] rawBytes = new byte[generatedOutputPointerSize];
            // Generate allocates the output with CoTaskMemAlloc and hands ownership to the caller.
            // It is copied into managed memory first and then freed here.
            if (generatedCodeOutputPointer[0] != IntPtr.Zero)
            {
                Marshal.Copy(generatedCodeOutputPointer[0], rawBytes, 0, (int)generatedOutputPointerSize);
                Marshal.FreeCoTaskMem(generatedCodeOutputPointer[0]);
            }

            UpdateGeneratedCodeFile(fileNode, rawBytes, (int)generatedOutputPointerSize, generatedCodeFileName);
        }

        /// <summary>
        /// Verifies if the dependent node can be edited. This uses the QueryEditQuerySave service.
        /// If the node is not found it will use the project node to verify the access.
        /// </summary>
        /// <param name="fileNode">The Parent node</param>
        /// <param name="dependentNodeName">The dependent node name</param>
        private void VerifyDependentNodeEditStatus(Microsoft.VisualStudio.Project.FileNode fileNode, string dependentNodeName)
        {
            // Get the generated file node
            HierarchyNode dependentNode = fileNode.FirstChild;
            // The caption match is case-insensitive, and the first matching child is used.
            while (dependentNode != null)
            {
                // currently rely that the custom tool correctly filled the dependent element.
                if (String.Compare(dependentNode.Caption, dependentNodeName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    break;
                }
                dependentNode = dependentNode.NextSibling;
            }

            // When no child matches, the project file's edit status is checked instead. Either
            // refusal throws a COMException for OLE_E_PROMPTSAVECANCELLED.
            if (dependentNode != null)
            {
                if (!CanEditFile(dependentNode.GetMkDocument()))
                {
                    // return e_fail since the file is readonly and the use has choosen not to edit
                    throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
                }
            }
            else
            {
                // we could not find the dependent file node, this means that the custom tool was not correctly implemented
                // for now we will just use the file node and see if we can allow that item to be edited.
                if (!projectMgr.QueryEditProjectFile(false))
                {
                    // return e_fail since the file is readonly and the use has choosen not to edit
                    throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
                }
            }
        }

        /// <summary>
        /// Compute the mamespace of the item from its full path.
        /// </summary>
        /// <exception cref="System.ArgumentException">projectItemPath is null or empty</exception>
        /// <param name="projectItemPath">Full path to the project item</param>
        /// <returns>the inferred namespace</returns>
        protected virtual string ComputeNamespace(string projectItemPath)
        {
            if (string.IsNullOrEmpty(projectItemPath))
            {
                throw new ArgumentException(SR.GetString(SR.ParameterCannotBeNullOrEmpty, CultureInfo.CurrentUICulture), "projectItemPath");
            }
            // Each folder becomes one part with spaces removed: C:\My Projects\App\main.c gives
            // C.MyProjects.App. Only spaces are stripped; other characters pass through.
            string result = "";
            // Skip directory path to the project / solution
            foreach (string name in Path.GetDirectoryName(projectItemPath).Split(new char[] { ':', '\\' }))
            {
                // Skip any empty directory
                if (!string.IsNullOrEmpty(name))
                {
                    // Remove invalid ( space ) characters from the name
                    string legalPart = name.Replace(" ", "");
                    result += legalPart + ".";
                }
            }
            // Drops the trailing dot. A path with no directory leaves result empty, so LastIndexOf
            // returns -1 and Remove throws ArgumentOutOfRangeException.
            result = result.Remove(result.LastIndexOf(".", StringComparison.Ordinal), 1);
            return result;
        }

        /// <summary>
        /// Writes out the buffer to disk and adds to the project if the file is not already in there.
        /// </summary>
        /// <param name="fileNode">File node if exists. Can be null.</param>
        /// <param name="data">data to be written to disk</param>
        /// <param name="size">size of the buffer</param>
        /// <param name="fileName">filename that needs to be created</param>
        /// <returns>Full path of the generated file</returns>        
        protected virtual string UpdateGeneratedCodeFile(Microsoft.VisualStudio.Project.FileNode fileNode, byte[] data, int size, string fileName)
        {
            // Output always goes in the source file's directory.
            string fullPath = Path.Combine(Path.GetDirectoryName(fileNode.GetMkDocument()), fileName);
            
            IVsRunningDocumentTable rdt = projectMgr.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
            if (rdt == null)
            {
                ErrorHandler.ThrowOnFailure((int)VSConstants.E_FAIL);
            }

            // Get an advise from the docdatalistener (project), so we can reload the item. 
            IVsHierarchy hier;
            uint generatedItemId;
            uint cookie;
            IntPtr docData = IntPtr.Zero;
            // The NoLock lookup only learns whether the output is open. docData is non-zero only
            // then, and it carries a reference released below.
            ErrorHandler.ThrowOnFailure(rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, fullPath, out hier, out generatedItemId, out docData, out cookie));

            // FileMode.Create truncates an existing file, so the first size bytes of data replace
            // all previous content.
            using (var fileStream = File.Open(fullPath, FileMode.Create))
            {
                fileStream.Write(data, 0, size);
            }

            // Add the new item to the hierarchy    
            ProjectItem generatedProjectItem = fileNode.GetAutomationObject() as ProjectItem;
            if (null != generatedProjectItem && projectMgr.FindChild(fileNode.FileName) == null)
            {
                // Added through the source item's ProjectItems, so the output is nested under the
                // source item.
                generatedProjectItem.ProjectItems.AddFromFile(fullPath);
            }

            // Reload the document to get the new content. Only do this if the document is open   
            if (docData != IntPtr.Zero)
            {
                IVsPersistDocData persistDocData = Marshal.GetObjectForIUnknown(docData) as IVsPersistDocData;
                Marshal.Release(docData); //Release the AddRef'ed pointer that we got from GetObjectForIUnknown
                if (persistDocData != null)
                {
                    // RDD_IgnoreNextFileChange keeps the write just made from raising a second,
                    // external-change reload.
                    persistDocData.ReloadDocData((uint)_VSRELOADDOCDATA.RDD_IgnoreNextFileChange);
                }
            }

            return fullPath;
        }

        /// <summary>
        /// Gets the buffer contents if the file is opened in an editor, otherwise the disk file content.
        /// </summary>
        /// <param name="fileName">Moniker of the file</param>
        /// <param name="srpStream">Text stream of the open document, if any</param>
        /// <returns>Contents of the file</returns>
        private string GetBufferContents(string fileName, out IVsTextStream srpStream)
        {
            Guid iid = new Guid("{8E7B96A8-E33D-11d0-A6D5-00C04FB67F6A}");
            string content = "";
            srpStream = null;

            // Can be get by querying the RDT
            IVsRunningDocumentTable rdt = projectMgr.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
            // Without the RDT service, the result stays empty and the disk is not read.
            if (rdt != null)
            {
                IVsHierarchy hier;
                IVsPersistDocData persistDocData = null;
                uint itemid;
                uint cookie;
                IntPtr docData = IntPtr.Zero;
                int isOpen = 0;
                int hr = (int)VSConstants.E_FAIL;

                try
                {
                    // The read lock keeps the document registered while its text is copied.
                    hr = rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_ReadLock, fileName, out hier, out itemid, out docData, out cookie);
                    if (ErrorHandler.Succeeded(hr) && docData != IntPtr.Zero)
                    {
                        persistDocData = Marshal.GetObjectForIUnknown(docData) as IVsPersistDocData;
                        isOpen = 1;
                    }
                }
                finally
                {
                    // The pointer from FindAndLockDocument is AddRef'ed. The managed wrapper keeps
                    // the object alive after this release.
                    if (docData != IntPtr.Zero) Marshal.Release(docData);
                }
                
                // The lock taken above is released with RDT_Unlock_NoSave, so reading never saves
                // the document.
                if (isOpen == 1 && persistDocData != null)
                {
                    // If this is false we didn't own the document, so really, it's not in the editor
                    IVsTextLines srpTextLines = persistDocData as IVsTextLines;
                    // An editor that does not expose IVsTextLines directly may supply one through
                    // IVsTextBufferProvider.
                    if (srpTextLines == null)
                    {
                        // It has to be a buffer provider
                        IVsTextBufferProvider srpTextBufferProvider = persistDocData as IVsTextBufferProvider;
                        if (srpTextBufferProvider != null)
                        {
                            hr = srpTextBufferProvider.GetTextBuffer(out srpTextLines);
                        }
                    }

                    // hr here comes from FindAndLockDocument or from GetTextBuffer.
                    if (ErrorHandler.Succeeded(hr))
                    {
                        srpStream = srpTextLines as IVsTextStream;
                        if (null != srpStream)
                        {
                            IVsBatchUpdate srpBatchUpdate = srpStream as IVsBatchUpdate;
                            if (null != srpBatchUpdate)
                            {
                                // Tell the buffer to flush all its pending reparse requests now, and wait for it to finish before  
                                // proceeding. Otherwise, the stream contents we've retrieved may not contain all the latest changes.  
                                ErrorHandler.ThrowOnFailure(srpBatchUpdate.FlushPendingUpdates(0));  
                            }
                                 
                            int streamLength = 0;
                            hr = srpStream.GetSize(out streamLength);
                            if (ErrorHandler.Succeeded(hr))
                            {
                                IntPtr valueBuffer = IntPtr.Zero;
                                try
                                {
                                    // For example, 100 characters allocate 202 bytes.
                                    valueBuffer = Marshal.AllocCoTaskMem((streamLength + 1) * 2); // +1 for a null byte, *2 for the unicode encoding
                                    ErrorHandler.ThrowOnFailure(srpStream.GetStream(0, streamLength, valueBuffer));
                                    content = Marshal.PtrToStringUni(valueBuffer);
                                }
                                finally
                                {
                                    if (valueBuffer != IntPtr.Zero) Marshal.FreeCoTaskMem(valueBuffer);
                                }
                            }
                        }
                    }

                    // Now unlock the document
                    ErrorHandler.ThrowOnFailure((rdt.UnlockDocument((uint)(_VSRDTFLAGS.RDT_ReadLock | _VSRDTFLAGS.RDT_Unlock_NoSave), cookie)));
                }

                // Any failed step, or a document that is not open, falls back to File.ReadAllText.
                // It detects the encoding from a BOM and otherwise reads UTF-8.
                if (ErrorHandler.Failed(hr) || (isOpen == 0))
                {
                    // Document isn't open, so open it from disk
                    content = File.ReadAllText(fileName);
                }
            }

            return content;
        }

        /// <summary>
        /// Verifies if a file is open and it is dirty.
        /// </summary>
        /// <param name="document">File moniker</param>
        /// <param name="pHier">Project that owns the document</param>
        /// <param name="ppDocData">DocData object</param>
        /// <param name="cookie">Handle to the document flags</param>
        /// <returns>True if file is open and dirty</returns>
        private bool VerifyFileDirtyInRdt(string document, out IVsHierarchy pHier, out IVsPersistDocData ppDocData, out uint cookie)
        {
            int isDirty = 0;
            pHier = null;
            ppDocData = null;
            cookie = 0;

            // Can be get by querying the RDT
            IVsRunningDocumentTable rdt = projectMgr.GetService(typeof(IVsRunningDocumentTable)) as IVsRunningDocumentTable;
            // Returns false when the RDT or IVsPersistHierarchyItem is unavailable. The out values
            // then stay null and 0.
            if (rdt != null)
            {
                IntPtr docData;
                uint docCookie = 0;
                IVsHierarchy hierarchy;
                uint itemid = VSConstants.VSITEMID_NIL;
                ErrorHandler.ThrowOnFailure(rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, document, out hierarchy, out itemid, out docData, out docCookie));
                IVsPersistHierarchyItem persistHierarchy = hierarchy as IVsPersistHierarchyItem;
                if (persistHierarchy != null)
                {
                    try
                    {
                        ErrorHandler.ThrowOnFailure(persistHierarchy.IsItemDirty(itemid, docData, out isDirty));
                        cookie = docCookie;
                        ppDocData = Marshal.GetObjectForIUnknown(docData) as IVsPersistDocData;
                    }
                    finally
                    {
                        if (docData != IntPtr.Zero)
                            Marshal.Release(docData);
                        // pHier is returned as an AddRef'ed COM object over which the caller has ownership
                        pHier = hierarchy;
                    }
                }
            }

            return (1 == isDirty);
        }


        /// <summary>
        /// Checks if a file is writeable. If the file is under source control it tries to check it out.
        /// </summary>
        /// <returns>true if file is writeable</returns>
        private bool CanEditFile(string documentMoniker)
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "\t**** CanEditFile called ****"));
            // A re-entrant call while the checkout dialog is open reports the file as not editable
            // instead of opening a second dialog.
            if (this.gettingCheckoutStatus)
            {
                return false;
            }

            try
            {
                this.gettingCheckoutStatus = true;

                IVsQueryEditQuerySave2 queryEditQuerySave = (IVsQueryEditQuerySave2)this.projectMgr.GetService(typeof(SVsQueryEditQuerySave));
                // Now call the QueryEdit method to find the edit status.
                uint result;
                uint outFlags;
                string[] documents = new string[1];
                documents[0] = documentMoniker;
                // Note that this function can popup a dialog to ask the user to checkout the file.
                // When this dialog is visible, it is possible to receive other request to change
                // the file and this is the reason for the complexity here.
                int QueryEditResult = queryEditQuerySave.QueryEditFiles(
                    0,                  // Flags
                    1,                  // Number of elements in the array
                    documents,          // Files to edit
                    null,               // Input flags
                    null,               // Input array of VSQEQS_FILE_ATTRIBUTE_DATA
                    out result,
                    out outFlags);

                // Only QER_EditOK counts. Any other result, including a declined checkout, returns
                // false.
                if (ErrorHandler.Succeeded(QueryEditResult) && result == (uint)tagVSQueryEditResult.QER_EditOK)
                {
                    return true;
                }
            }
            finally
            {
                // Cleared in finally, so a throw from the service does not leave every later call
                // returning false.
                this.gettingCheckoutStatus = false;
            }

            return false;
        }

        #endregion

    }
}
