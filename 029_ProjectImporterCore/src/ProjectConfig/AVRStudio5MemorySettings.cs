/*
 * Memory segments and initial stack address imported for one configuration; the flag records
 * whether an address was given.
 */
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Project.Management;


namespace ProjectImporter.Core.ProjectConfig
{
    public class AVRStudio5MemorySettings
    {
        public IList<Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader.ImportedMemorySegment> Segments;
        public string InitialStackAddress;
        public bool IsIntialStackAddressSpecified = false;
    }
}
