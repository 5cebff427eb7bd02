using System.Collections.Generic;
using ObvaFen.Services.Pack;

namespace Teltarex.ComponentManagerUI.ViewModel
{
    /// <summary>
    /// A component as the change dialogs list it: its name, version and the files and properties
    /// the user changed since it was added.
    /// </summary>
    public class GuiComponentInfo
    {
        public GuiComponentInfo(string name, VersionMode versionMode, string version, IEnumerable<string> modifiedFiles, IEnumerable<string> modifiedProperties, string packPath)
        {
            Name = name;
            VersionMode = versionMode;
            Version = version;
            ModifiedFiles = modifiedFiles;
            ModifiedProperties = modifiedProperties;
            PackPath = packPath;
        }

        public string Name { get; private set; }

        public VersionMode VersionMode { get; private set; }

        public string Version { get; private set; }

        public IEnumerable<string> ModifiedFiles { get; private set; }

        public IEnumerable<string> ModifiedProperties { get; private set; }

        public string PackPath { get; private set; }
    }
}
