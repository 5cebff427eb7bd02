/*
 * Holds the variables of one debug pane; the constructor makes the list start empty rather than
 * null.
 */
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4 {
    public class PaneInfo {
        public PaneInfo() {
            VariableList = new List<String>();
        }
        /// <summary>
        /// Property Pages-General
        /// </summary>
        public List<String> VariableList { get; internal set; }
    }
}
