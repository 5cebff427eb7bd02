using System.Collections.Generic;
using System.Linq;

namespace Acme.DataModel.Model
{
    /// <summary>
    /// Contains the list of modified files entries that is to be displayed in the user control and user's choice of files to be overwritten and files to be kept as is 
    /// </summary>
    public class ModifiedFileListModel
    {
        private List<ModifiedFileItem> _modifiedFileListItem; 
        public ModifiedFileListModel(List<ModifiedFileItem> modifiedFileList)
        {
            _modifiedFileListItem = modifiedFileList;
        }

        /// <summary>
        /// Gets the list of modified files
        /// </summary>
        public List<ModifiedFileItem> ModifiedFileList
        {
            get
            {
                return _modifiedFileListItem;
            }
        }
        /// <summary>
        /// Gets the files which are to be over-written.
        /// </summary>
        public List<ModifiedFileItem> FileListToOverwrite
        {
            get
            {
                return ModifiedFileList.Where(modifiedFile => modifiedFile.IsSelected).ToList();
            }
        }
        /// <summary>
        /// Gets the files which are to be retained from the last generation if the user has made some modification.
        /// </summary>
        public List<ModifiedFileItem> FileListToKeep
        {
            get
            {
                return ModifiedFileList.Where(modifiedFile => !modifiedFile.IsSelected).ToList();
            }
        }
  
    }
}
