/*
 * Holds the debug-target section of an AVR Studio 4 project: the selected target and part, I/O
 * view state, register names, connection port and type, watch count and panes. The constructor
 * creates the nested object and all lists; the string fields stay null until set.
 */
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4 {
    public class DebugTargetInfo {
        public DebugTargetInfo() {
            IoExpand = new IoExpandInfo();
            RegisterNames = new List<string>();
            PaneInfoList = new List<PaneInfo>();
        }
        /// <summary>
        /// CurrentTarget feeds the general settings converter and the usage metric; CurrentPart is
        /// the device name of object-file projects.
        /// </summary>
        public String CurrentTarget { get; internal set; }
        public String CurrentPart { get; internal set; }
        /// <summary>
        /// Property Pages - General
        /// </summary>
        public IoExpandInfo IoExpand { get; internal set; }
        /// <summary>
        /// Property Pages-General
        /// </summary>
        public List<String> RegisterNames { get; internal set; }
        public String Com { get; internal set; }
        /// <summary>
        /// Values Serial ="0", USB="9",JTAG1= "1" 
        /// </summary>
        public String ComType { get; internal set; }
        public String WatchNum { get; internal set; }
        public List<PaneInfo> PaneInfoList { get; internal set; }
        public String BreakOnTrcaeFull { get; internal set; }
    }
}
