/*
 * Records whether an external make file is used and where it lies. Both values are fixed by the
 * constructor, because the setters are private.
 */
using ProjectImport.Core.Logging;

namespace ProjectImporter.Core.ProjectConfig
{
    public class AVRStudio5ExternalMakeFileSettings
    {
        public string ExteralMakeFilePath
        {
            get;
            private set;
        }

        public bool IsExternalMakeFilePathEnabled
        {
            get;
            private set;
        }

        public AVRStudio5ExternalMakeFileSettings(bool isExternalMakeFilePathEnabled, string makeFilePath)
        {
            this.ExteralMakeFilePath = makeFilePath;
            this.IsExternalMakeFilePathEnabled = isExternalMakeFilePathEnabled;
        }
    }
}
