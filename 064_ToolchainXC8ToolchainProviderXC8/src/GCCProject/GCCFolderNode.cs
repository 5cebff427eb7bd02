namespace Toolchain.XC8ToolchainProvider.XC8Common.GCCProject
{
    /// <summary>
    /// Represents a FolderNode in GCCProject 
    /// </summary>
    public class GCCFolderNode
    {
        /// <summary>
        /// Gets the path of the folder relative to the root
        /// </summary>
        public string Include
        {
            get { return include; }

            set
            {
                // Empty values are ignored, so Include is never null.
                if (!string.IsNullOrEmpty(value))
                {
                    include = value;
                }
            }
        }

        /// <summary>
        /// Stores the "Include" path for the folder
        /// </summary>
        private string include = string.Empty;
    }
}
