/*
 * Holds the GCC plugin section of an AVR Studio 4 project: its files, every build configuration
 * and the name of the last one used. ActiveConfig resolves that name against ConfigList.
 */
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4 {
    public class AvrGccPluginInfo {
        public FilesInformation FilesInformation { get; internal set; }
        public List<AvrStudio4GccProjectConfigProperties> ConfigList { get; internal set; }
        public string LastConfig { get; internal set; }
        /// <summary>
        /// Possible values UsesWinAvr=1 and UsesWinAvr=0
        /// </summary>
        public string UsesWinAvr { get; internal set; }
        public string GccLoc { get; internal set; }
        public string MakeLoc { get; internal set; }

        public AvrGccPluginInfo() {
            FilesInformation = new FilesInformation();
            ConfigList = new List<AvrStudio4GccProjectConfigProperties>();
        }

        public AvrStudio4GccProjectConfigProperties ActiveConfig
        {
            get
            {
                // Returns null when no Name matches, for example when LastConfig is null or the
                // list is empty; with duplicate names the first wins.
                return ConfigList.Where(configInfo => configInfo.Name == LastConfig).FirstOrDefault();
            }
        }

        public bool UsesWinAvrToolchain => UsesWinAvr == "1";
    }
}
