/*
 * Holds per-file compiler options as a list of file name and option pairs. The constructor starts
 * the list empty so callers can add entries at once.
 */
using System;
using System.Collections.Generic;
using ProjectImport.Core.Logging;
using Teltarex.VsIde.AvrStudio.Project.Configuration;
using ObvaFen.Utilities;

namespace ProjectImporter.Core.ProjectConfig
{
    public class AVRStudio5FileLevelSettings
    {
        public List<FileOption> fileOptions;

        public AVRStudio5FileLevelSettings()
        {
            if (this.fileOptions == null)
            {
                this.fileOptions = new List<FileOption>();
            }
        }
    }

    public class FileOption
    {
        public String FileName;
        public String CompilerOption;
    }
}
