/*
 * Represents one file in the source tree, with an optional link path and a metadata dictionary.
 * Equality and hashing take the base node's equality plus the metadata, ignoring key order.
 * PostSaveAS brings a file into the editor after a save-as.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using EnvDTE;
using ObvaFen.Utilities.Shell;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public class FileNode : SourceNode
    {
        public override bool IsLink { get; set; }
        public string LinkPath { get; set; }

        /// <summary>
        /// Compared as part of equality, so two nodes with the same path but different metadata
        /// values are not equal.
        /// </summary>
        public IDictionary<string, string> FileMetadata { get; set; }

        public FileNode(string path)
        {
            Path = path;
            FileMetadata = new Dictionary<string, string>();
        }

        public override void Accept(ISourceTreeVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override SourceNode Clone()
        {
            // The clone shares the same metadata dictionary object, so a change to one node's
            // metadata shows in the other.
            return new FileNode(Path)
            {
                IsLink = IsLink,
                LinkPath = LinkPath,
                FileMetadata = FileMetadata,
            };
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (!(obj is FileNode))
                return false;
            if (!base.Equals(obj as SourceNode))
                return false;
            var fileNode = obj as FileNode;
            // Equal counts plus every key of this dictionary found with an equal value in the
            // other means both hold the same pairs.
            if (FileMetadata.Count != fileNode.FileMetadata.Count)
                return false;
            foreach (var key in FileMetadata.Keys)
            {
                string val = "";
                FileMetadata.TryGetValue(key, out val);
                string otherVal;
                if (!fileNode.FileMetadata.TryGetValue(key, out otherVal))
                    return false;
                if (!val.Equals(otherVal))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Summing hashes of keys and values makes the result independent of dictionary order,
        /// which keeps it consistent with the order-free Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 23;
            hash += base.GetHashCode();
            foreach (var s in FileMetadata.Keys.Concat(FileMetadata.Values))
            {
                hash += s.GetHashCode();
            }
            return hash;
        }
        public static bool operator ==(FileNode objA, FileNode objB)
        {
            if ((object)objA == null)
                return (object)objB == null;
            return objA.Equals(objB);
        }

        public static bool operator !=(FileNode objA, FileNode objB)
        {
            return !(objA == objB);
        }

        public static void  PostSaveAS(string docNew)
        {
            DTE _dte = null; ;
            bool isFileOpen = false;

            _dte = ShellServices.DTE();
            // Matching is by exact full path, case-sensitive; a match counts only if the document
            // has an open window, which is then activated.
            foreach (Document doc in _dte.Documents)
            {
                if (0 == string.Compare(doc.FullName, docNew))
                {
                    if (doc.Windows.Count > 0)
                    {
                        doc.Activate();
                        isFileOpen = true;
                        break;
                    }
                }
            }

                // When the file isn't open in a window, the active window is closed without saving
                // and the file is opened in the Text view. Failures are only traced.
                if (isFileOpen == false)
                {
                    if (File.Exists(docNew))
                    {
                        try
                        {
                             _dte.ActiveWindow.Close(vsSaveChanges.vsSaveChangesNo);
                            _dte.Documents.Open(docNew, "Text", false);
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine("Exception :" + e.Message);
                        }
                    }
                }
        }

    }
}
