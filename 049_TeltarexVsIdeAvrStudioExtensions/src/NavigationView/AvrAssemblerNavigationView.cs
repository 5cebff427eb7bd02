/*
 * Builds navigation data for an assembler project output. It derives the intermediate .tmp path
 * from the output directory and file name and hands it once, in the constructor, to an
 * AvrAsmFileParser. Labels, output files and include files are then served from that parser. Each
 * getter falls back to an empty list when no parser exists, and the parser is not rebuilt if the
 * properties change later.
 */
using ObvaFen.Extensibility.Toolchain;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.NavigationView
{
    public class AvrAssemblerNavigationView : INavigationViewInformation
    {
        AvrAsmFileParser objAsmParser;
        IStatusReportService StatusReporter;
        /// <summary>
        /// The three properties must be assigned before GenerateNavigationData runs, because the
        /// .tmp path is computed from OutputDirectory and OutputFile at that moment.
        /// </summary>
        public AvrAssemblerNavigationView(string outputDirectory,string outputFile, string outputType)
        {
            StatusReporter = Package.GetGlobalService(typeof(SStatusReportService)) as IStatusReportService;
            OutputDirectory = outputDirectory;
            OutputFile = outputFile;
            OutputType = outputType;
            GenerateNavigationData();
        }
        public IList<LabelsNavigationViewData> GetLabels()
        {
            List<LabelsNavigationViewData> labelList = new List<LabelsNavigationViewData>();
            // Guarding on the parser lets callers enumerate the result without a null check even
            // when no parser was set up.
            if (objAsmParser != null)
            {
                labelList = objAsmParser.GetLabels();
            }
            return labelList;
        }
        public IList<OutputNavigationViewData> GetOutputFiles()
        {
            List<OutputNavigationViewData> outputFileList = new List<OutputNavigationViewData>();
            if (objAsmParser != null)
            {
                outputFileList = objAsmParser.GetOutPutFiles();
            }
            return outputFileList;        
        }

        public IList<DependenciesNavigationViewData> GetExternalDependencyFiles()
        {
            List<DependenciesNavigationViewData> includeFileList = new List<DependenciesNavigationViewData>();
            if (objAsmParser != null)
            {
                includeFileList = objAsmParser.GetIncludeFiles();
            }
            return includeFileList;        
        }

        private void GenerateNavigationData()
        {
            string asmInputFile = ComputeAsmInputFile();
            if (!string.IsNullOrEmpty(asmInputFile))
            {
                var fileInfo = new FileInfo(asmInputFile);
                objAsmParser = new AvrAsmFileParser(fileInfo,Path.GetFileNameWithoutExtension(OutputFile));
            }
        }

        /// <summary>
        /// Gets the  Assembler intermediate ASM file full Path.
        /// </summary>
        private string ComputeAsmInputFile()
        {
            // For example, directory C:\out and file app.hex give C:\out\app.tmp; the extension is
            // dropped and .tmp is appended.
            return Path.Combine(OutputDirectory,Path.GetFileNameWithoutExtension(OutputFile) + ".tmp");
        }

        public string OutputDirectory
        {
            get;
            set;
        }

        public string OutputType
        {
            get;
            set;
        }

        public string OutputFile
        {
            get;
            set;
        }

    }
}
