using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4
{
    /// <summary>
    /// Interface which contains needed AVR Studio 4 memory settings which are needed for conversion to ATS5
    /// </summary>
    public interface IAVRStudio4MemorySettings
    {

        /// <summary>
        /// List of the segments which are configured in the project
        /// </summary>
        List<SegmentInfo> SegmentInfoList { get; set; }
        
        ///<summary>
        /// Indicates if initial stack address is specified for the project
        /// </summary>
        bool SpecifyInitialStackAddress { get; set; }
        
        /// <summary>
        /// Indicates the start of the aplication stack
        /// </summary>
        string InitialStackAddress { get; set; }
    }
}
