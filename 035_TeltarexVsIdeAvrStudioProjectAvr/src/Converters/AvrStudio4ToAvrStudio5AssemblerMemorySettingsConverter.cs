/*
 * Provides the assembler-project versions of the memory-settings converter and memory-settings
 * types. Both converter methods have empty bodies, so setting memory settings and converting leave
 * linkerOptions unchanged. The settings class implements each interface property explicitly, and
 * every getter and setter throws NotSupportedException.
 */
using System;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4;
using ObvaFen.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
    public sealed class AssemblerMemorySettingsConverter : IAVRStudio4To5MemorySettingsConverter
    {
        public void SetAVRStudio4MemorySettings(IAVRStudio4MemorySettings memorySettings)
        {
        }

        public void Convert(LinkerOptions linkerOptions)
        {
        }
    }

    public sealed class AVRStudio4AssemblerMemorySettings : IAVRStudio4MemorySettings
    {
        /// <summary>
        /// Explicit implementation keeps these members off the class's own surface; they can be
        /// reached, and then throw, only through an IAVRStudio4MemorySettings reference.
        /// </summary>
        System.Collections.Generic.List<SegmentInfo> IAVRStudio4MemorySettings.SegmentInfoList
        {
            get
            {
                throw new NotSupportedException();
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        bool IAVRStudio4MemorySettings.SpecifyInitialStackAddress
        {
            get
            {
                throw new NotSupportedException();
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        string IAVRStudio4MemorySettings.InitialStackAddress
        {
            get
            {
                throw new NotSupportedException();
            }

            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
