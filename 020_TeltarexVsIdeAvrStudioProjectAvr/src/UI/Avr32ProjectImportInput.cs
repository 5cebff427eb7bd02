/*
 * Data holder for an import request: the solution location and name, and the names of the source
 * projects to import.
 */
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.UI {
    internal class Avr32ProjectImportInput {
        public string SolutionLocation {
            get;
            set;
        }

        public IEnumerable<string> SourceProjectNames {
            get;
            set;
        }

        public string SolutionName {
            get;
            set;
        }
    }
}
