/*
 * Holds the GCC memory settings of one configuration: a list of segment descriptions and an
 * optional initial stack address. The constructor starts with an empty segment list and the stack
 * address switched off, and InitialStackAddress stays null until it is set.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.Win32;


namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4
{
    public class AvrStudio4GccMemorySettings : IAVRStudio4MemorySettings
    {
        private List<SegmentInfo> segmentInfo;

        private bool specifyInitialStackAddress;

        private string initialStackAddress;

        public AvrStudio4GccMemorySettings()
        {
            this.SegmentInfoList = new List<SegmentInfo>();
            this.SpecifyInitialStackAddress = false;
        }

        public List<SegmentInfo> SegmentInfoList
        {
            get { return this.segmentInfo; }
            // The setter stores whatever list it is given, including null, in place of the empty
            // one.
            set { this.segmentInfo = value; }
        }

        public bool SpecifyInitialStackAddress
        {
            get { return this.specifyInitialStackAddress; }
            set { this.specifyInitialStackAddress = value; }
        }

        public string InitialStackAddress
        {
            get { return this.initialStackAddress; }
            set { this.initialStackAddress = value; }
        }
    }
}
