/*
 * Visits a source tree and appends one XML item to a shared item-group node per folder and per
 * file, in visit order, with the element built by the project file handler.
 */
using System.Xml;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    class CompileNodeAdditionVisitor : ISourceTreeVisitor
    {
        private readonly XmlNode itemGroupNode;
        private readonly AvrProjectFileHandler avrProjectXmlHandler;

        public CompileNodeAdditionVisitor(XmlNode itemGroupNode, AvrProjectFileHandler avrProjectXmlHandler)
        {
            this.itemGroupNode = itemGroupNode;
            this.avrProjectXmlHandler = avrProjectXmlHandler;
        }

        public void Visit(FolderNode folderNode)
        {
            var folderXmlNode = avrProjectXmlHandler.CreateFolderNode(folderNode.Path);
            itemGroupNode.AppendChild(folderXmlNode);
        }

        public void Visit(FileNode fileNode)
        {
            itemGroupNode.AppendChild(IsCompileFile(fileNode)
                ? avrProjectXmlHandler.CreateCompileNode(fileNode)
                : avrProjectXmlHandler.CreateNoneNode(fileNode));
        }

        /// <summary>
        /// The extension is lowercased first, so main.CPP gives .cpp and becomes a Compile item,
        /// while readme.txt becomes a None item.
        /// </summary>
        private bool IsCompileFile(FileNode fileNode)
        {
            var extension = Path.GetExtension(fileNode.Path).ToLower();
            return (extension == ".c" || extension == ".s" || extension == ".x"
                    || extension == ".h" || extension == ".asm" || extension == ".inc" || extension == ".cpp");
        }
    }
}
