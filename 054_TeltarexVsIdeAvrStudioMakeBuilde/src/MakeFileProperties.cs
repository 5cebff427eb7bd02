using System;
using System.Collections.Generic;
using System.Text;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
    /// <summary>
    /// Place holders to be used when substitutions are required in the Makefile templates.
    /// </summary>
    public class PlaceHolders
    {
        public const string Libraries = "$$$LIBRARIES$$$";
        public const string SubDirectoryPaths = "$$$SUBDIRECTORY_PATHS$$$";
        public const string CFilePaths = "$$$CFILE_PATHS$$$";
        public const string PreprocessingAssemblyFilePaths = "$$$PREPROCESSING_ASSEMBLY_FILE_PATHS$$$";
        public const string AssemblyFilePaths = "$$$ASSEMBLY_FILE_PATHS$$$";
        public const string ObjFilePaths = "$$$OBJFILE_PATHS$$$";
        public const string ObjFilePathsAsArgs = "$$$OBJFILE_PATHS_AS_ARGS$$$";
        public const string DepFilePaths = "$$$DEPFILE_PATHS$$$";
        public const string DepFilePathsAsArgs = "$$$DEPFILE_PATHS_AS_ARGS$$$";
        public const string CompilerCommandOptions = "$$$COMPILER_COMMAND_OPTIONS$$$";
        public const string CppCompilerCommandOptions = "$$$CPP_COMPILER_COMMAND_OPTIONS$$$";
        public const string SourceFileExtension = "$$$EXTENSION$$$";
        public const string CompileOutputFileExtension = "$$$COMPILE_OUTPUT_FILE_EXTENSION$$$";
        public const string CompilerAdditionalCommandOptions = "$$$COMPILER_ADDITIONAL_COMMAND_OPTIONS$$$";
        public const string PreprocessingAssemblerCommandOptions = "$$$PREPROCESSING_ASSEMBLER_COMMAND_OPTIONS$$$";
        public const string PreprocessingAssemblerAdditionalCommandOptions = "$$$PREPROCESSING_ASSEMBLER_ADDITIONAL_COMMAND_OPTIONS$$$";
        public const string LinkerCommandOptions = "$$$LINKER_COMMAND_OPTIONS$$$";
        public const string ArchiverCommandOptions = "$$$ARCHIVER_COMMAND_OPTIONS$$$";
        public const string LinkerExecutable = "$$$LINKER_EXECUTABLE$$$";
        public const string AssemblerCommandOptions = "$$$ASSEMBLER_COMMAND_OPTIONS$$$";
        public const string AssemblerAdditionalCommandOptions = "$$$ASSEMBLER_ADDITIONAL_COMMAND_OPTIONS$$$";
        public const string OutputFilePath = "$$$OUTPUT_FILE_PATH$$$";
        public const string OutputFilePathAsArgs = "$$$OUTPUT_FILE_PATH_AS_ARGS$$$";
        public const string AvrDevice = "$$$AVR_DEVICE$$$";
        /// <summary>
        /// The templates place FILE_NAME right after this token with no separator, so the folder
        /// value must end with "/" to form a valid path.
        /// </summary>
        public const string ObjFileOutputFolderPath = "$$$OBJFILE_OUTPUT_FOLDER_PATH$$$";
        public const string FileName = "$$$FILE_NAME$$$";
        public const string FileNameAsCompilerArgs = "$$$FILE_NAME_COMPILER_ARGS$$$";
        public const string FileExtension = "$$$FILE_EXTENSION$$$";
        public const string CFileSourceFolderPath = "$$$CFILE_SRC_FOLDER_PATH$$$";
        public const string PreprocessingAssemblySourceFileFolderPath = "$$$PREPROCESSING_ASSEMBLY_SRC_FOLDER_PATH$$$";
        public const string AssemblySourceFileFolderPath = "$$$ASSEMBLY_SRC_FOLDER_PATH$$$";
        public const string LinkerCommandAll = "$$$LINKER_COMMAND_ALL$$$";
        public const string ArchiverCommandAll = "$$$ARCHIVER_COMMAND_ALL$$$";
        public const string CompilerCommandAll = "$$$COMPILER_COMMAND_ALL$$$";
        public const string CompilerCommandFileLevel = "$$$COMPILER_COMMAND_FILE_LEVEL$$$";
        public const string PreprocessingAssemblerCommandAll = "$$$PREPROCESSING_ASSEMBLER_COMMAND_ALL$$$";
        public const string PreprocessingAssemblerCommandFileLevel = "$$$PREPROCESSING_ASSEMBLER_COMMAND_FILE_LEVEL$$$";
        public const string AssemblerCommandAll = "$$$ASSEMBLER_COMMAND_ALL$$$";
        public const string AssemblerCommandFileLevel = "$$$ASSEMBLER_COMMAND_FILE_LEVEL$$$";
        public const string AvrAppPath = "$$$AVR_APP_PATH$$$";
        public const string AdditionalDependencies = "$$$ADDITIONAL_DEPENDENCIES$$$";
        public const string LibraryDependencies = "$$$LIBRARY_DEPENDENCIES$$$";
        public const string LinkerScriptDependencies = "$$$LINKER_SCRIPT_DEPENDENCIES$$$";
        public const string HexFlashFilePath = "$$$HEX_FLASH_FILE_PATH$$$";
        public const string HexFlashFilePathAsArgs = "$$$HEX_FLASH_FILE_PATH_AS_ARGS$$$";
        public const string HexFlashFileGenerateCommand = "$$$HEX_FLASH_FILE_GENERATE_COMMAND$$$";
        public const string HexFlashFileFlags = "$$$HEX_FLASH_FLAGS$$$";
        public const string HexEepromFilePath = "$$$HEX_EEPROM_FILE_PATH$$$";
        public const string HexEepromFilePathAsArgs = "$$$HEX_EEPROM_FILE_PATH_AS_ARGS$$$";
        public const string HexEepromFileGenerateCommand = "$$$HEX_EEPROM_FILE_GENERATE_COMMAND$$$";
        public const string HexEepromFlags = "$$$HEX_EEPROM_FLAGS$$$";
        public const string LssFilePath = "$$$LSS_FILE_PATH$$$";
        public const string LssFilePathAsArgs = "$$$LSS_FILE_PATH_AS_ARGS$$$";
        public const string LssFileGenerateCommand = "$$$LSS_FILE_GENERATE_COMMAND$$$";
        public const string AvrSizeCommand = "$$$AVR_SIZE_COMMAND$$$";
        public const string StaticLibName = "$$$OUTPUT_LIB_NAME$$$";
        public const string ExecutableAsArgs = "$$$EXECUTABLE_AS_ARG$$$";
        public const string Shell = "$$$SHELL$$$";
        public const string CCompilerOutputFileFlag = "$$$CCOMPILER_OUTPUT_FILE_FLAG$$$";
        public const string CppCompilerOutputFileFlag = "$$$CPPCOMPILER_OUTPUT_FILE_FLAG$$$";
        public const string AssemblerOutputFileFlag = "$$$ASSEMBLER_OUTPUT_FILE_FLAG$$$";
        public const string LinkerOutputFileFlag = "$$$LINKER_OUTPUT_FILE_FLAG$$$";
        public const string ArchiverOutputFileFlag = "$$$ARCHIVER_OUTPUT_FILE_FLAG$$$";
        public const string PreprocessorAssemblerOutputFileFlag = "$$$PPASSEMBLER_OUTPUT_FILE_FLAG$$$";
        public const string AssemblerOutputFileExtension = "$$$ASSEMBLER_OUTPUT_FILE_EXTENSION$$$";
        /// <summary>
        /// Same token text as SourceFileExtension, so a replacement made for either fills both
        /// wherever "$$$EXTENSION$$$" appears.
        /// </summary>
        public const string AssemblerSourceFileExtension = "$$$EXTENSION$$$";
        public const string PreprocessingAssemblerOutputFileExtension = "$$$PREPROCESSINGASSEMBLER_OUTPUT_FILE_EXTENSION$$$";

        public const string CommandExceedsWarning = "$$$COMMAND_LINE_EXCEEDS_WARNING$$$";

        public const string PostCompile = "$$$POST_COMPILE$$$";
        public const string PostLink = "$$$POST_LINK$$$";
        public const string PostArchive = "$$$POST_ARCHIVE$$$";
        public const string PostAssembly = "$$$POST_ASSEMBLY$$$";

        /// <summary>
        /// From here on the tokens are static fields, not const. They are read at run time rather
        /// than folded into callers, and they can be reassigned.
        /// </summary>
        public static string FullPathToCompilerTool = "$$$FULL_PATH_TO_COMPILER_TOOL$$$";
        public static string FullPathToAssemblerTool = "$$$FULL_PATH_TO_ASSEMBLER_TOOL$$$";
        public static string FullPathToCppCompilerTool = "$$$FULL_PATH_TO_CPP_COMPILER_TOOL$$$";
        public static string FullPathToLinkerTool = "$$$FULL_PATH_TO_LINKER_TOOL$$$";
        public static string FullPathToPreprocessingAssemblerTool = "$$$FULL_PATH_TO_PREPROCESSING_ASSEMBLER_TOOL$$$";
        public static string FullPathToArchiverTool = "$$$FULL_PATH_TO_ARCHIVER_TOOL$$$";
        public static string CompilerFriendlyName = "$$$COMPILER_FRIENDLY_NAME$$$";
        public static string LinkerFriendlyName = "$$$LINKER_FRIENDLY_NAME$$$";
        public static string AssemblerFriendlyName = "$$$FRIENDLY_ASSEMBLER_NAME$$$";
        public static string PreProcessingAssemblerFriendlyName = "$$$FRIENDLY_PREPROCESSING_ASSEMBLER_NAME$$$";
        public static string ArchiverFriendlyName = "$$$ARCHIVER_FRIENDLY_NAME$$$";
        public static string AdditionalFiles = "$$$ADDITIONAL_FILES$$$";
        public static string PostLinkerCommand = "$$$POST_LINKER_COMMAND$$$";
        public static string PostArchiverCommand = "$$$POST_ARCHIVER_COMMAND$$$";
        public static string PostCustomCleanCommand = "$$$POST_CUSTOM_ACTIVITY_CLEAN$$$";

        public static string CompilerVersion = "$$$COMPILER_VERSION$$$";
        public static string LinkerVersion = "$$$LINKER_VERSION$$$";
        public static string AssemblerVersion = "$$$ASSEMBLER_VERSION$$$";
        public static string PreprocessingAssemblerVersion = "$$$PREPROCESSING_ASSEMBLER_VERSION$$$";
        public static string ArchiverVersion = "$$$ARCHIVER_VERSION$$$";
    }

    /// <summary>
    /// A class to bundle all the strings required for Makefile's various sections.
    /// E.g. file names, compiled properties, library references, source paths etc.
    /// </summary>
    [Serializable]
    public class MakeFileProperties
    {
        /// <summary>
        /// GCC linker accepts this string with format "-Wl,-lm   -Wl,-lprintf_flt    -Wl,-lscanf_flt"
        /// Libraries context exposed to users via GUI should be of similar signature
        /// </summary>
        public string Libraries
        {
            get;
            set;
        }

        /// <summary>
        /// Has elements in the format shown below.
        /// ./lib/"Source File 2/lib.c" \\\n
        ///		../"main.c" \
        /// </summary>
        public string CFilePaths
        {
            get
            {
                // Each path is preceded by " \" and a line break, so it continues the previous
                // Make line, and the final AppendLine closes the last one. Paths a.c and b.c give
                // the lines " \", "a.c \" and "b.c". With no paths, only a line break remains.
                // Entries are written as stored, without escaping or quoting.
                StringBuilder cFilePathsBuilder = new StringBuilder();

                for (int i = 0; i < _fileCPaths.Count; i++)
                {
                    string fileCPath = _fileCPaths[i];
                    cFilePathsBuilder.AppendLine(" \\");
                    cFilePathsBuilder.Append(fileCPath);
                }
                cFilePathsBuilder.AppendLine();

                return cFilePathsBuilder.ToString();
            }
        }

        /// <summary>
        /// Has elements in the format shown below.
        /// ./lib/"Source File 2/lib.c" \\\n
        ///		../"main.c" \
        /// </summary>
        public string LinkerFilePaths
        {
            get
            {
                // Same layout as CFilePaths, over the linker paths.
                var linkerFilePathsBuilder = new StringBuilder();

                foreach (var fileLinkerPath in _fileLinkerPaths)
                {
                    linkerFilePathsBuilder.AppendLine(" \\");
                    linkerFilePathsBuilder.Append(fileLinkerPath);
                }
                linkerFilePathsBuilder.AppendLine();

                return linkerFilePathsBuilder.ToString();
            }
        }

        /// <summary>
        /// Has elements in the format shown below.
        /// ./lib/"Preprocessing Assembly File 2/lib.S" \\\n
        ///		../"main.S" \
        /// </summary>
        public string PreprocessingAssemblyFilePaths
        {
            get
            {
                // Same layout as CFilePaths, over the preprocessing assembly paths.
                StringBuilder preprocessingAssemblyFilePathsBuilder = new StringBuilder();

                for (int i = 0; i < _filePreprocessingAssemblyPaths.Count; i++)
                {
                    string filePathNonEscaped = _filePreprocessingAssemblyPaths[i];
                    preprocessingAssemblyFilePathsBuilder.AppendLine(" \\");
                    preprocessingAssemblyFilePathsBuilder.Append(filePathNonEscaped);
                }
                preprocessingAssemblyFilePathsBuilder.AppendLine();

                return preprocessingAssemblyFilePathsBuilder.ToString();
            }
        }

        /// <summary>
        /// Has elements in the format shown below.
        /// ./lib/"Preprocessing Assembly File 2/lib.S" \\\n
        ///		../"main.S" \
        /// </summary>
        public string AssemblyFilePaths
        {
            get
            {
                // Same layout as CFilePaths, over _fileAssemblyPaths.
                StringBuilder assemblyFilePathsBuilder = new StringBuilder();

                for (int i = 0; i < _fileAssemblyPaths.Count; i++)
                {
                    string filePathNonEscaped = _fileAssemblyPaths[i];
                    assemblyFilePathsBuilder.AppendLine(" \\");
                    assemblyFilePathsBuilder.Append(filePathNonEscaped);
                }

                assemblyFilePathsBuilder.AppendLine();
                return assemblyFilePathsBuilder.ToString();
            }
        }

        /// <summary>
        /// Has elements in the format shown below. (Single line)
        /// Release/lib/\"Source File 2/lib.o\" Release/\"main.o\"
        /// </summary>
        public string ObjFileAsCommandLine
        {
            get
            {
                // Quoted and on one line, each path led by a space. Example: "Release/my\ dir/a.o"
                // and "Release/b.o" give " \"Release/my dir/a.o\" Release/b.o", so the whole path
                // is quoted, not part of it.
                return GetObjFilePaths(true, false);
            }
        }

        /// <summary>
        /// Has elements in the format shown below.
        /// .\main.o ../../src/another.o;
        /// </summary>
        public string ObjFilePaths
        {
            get
            {
                // Paths go out as stored, each on its own continued line. Unlike CFilePaths, no
                // closing line break is added.
                return GetObjFilePaths(false);
            }
        }

        /// <summary>
        /// Has elements in the format shown below.
        /// .\main.o ../../src/another.o;
        /// </summary>
        public string ObjFilePathsPassedAsArgs
        {
            get
            {
                // Continued lines with quoting: escaped spaces are undone, and any path that then
                // holds a space is wrapped in double quotes.
                return GetObjFilePaths(true);
            }
        }

        /// <summary>
        /// Has elements in the format shown below.
        /// Test_Project/src/another/another1.d" "Test_Project/src/main.d"
        /// </summary>
        public string DepFilePaths
        {
            get
            {
                // Unquoted, on continued lines, with no closing line break.
                return GetDepFilePaths();
            }
        }

        /// <summary>
        /// Has elements in the format shown below.
        /// Test_Project/src/another/another1.d" "Test_Project/src/main.d"
        /// </summary>
        public string DepFilePathsAsArgs
        {
            get
            {
                // Quoted like ObjFilePathsPassedAsArgs. The same list also feeds
                // CommandLineFilesAsArgs.
                return GetDepFilePaths(true);
            }
        }

        /// <summary>
        /// When command line too long, dump to a file. 
        /// This should be passed as args when needed
        /// </summary>
        public string CommandLineFilesAsArgs
        {
            get
            {
                return GetCmdFilesAsArgs();
            }
        }

        /// <summary>
        /// Has elements in the format shown below.
        /// src/Source File 1 \\\n
        ///		lib/Source\ File\ 2 \
        /// </summary>
        public string SubDirectoryPaths
        {
            get
            {
                var subDirectoryPathsBuilder = new StringBuilder();
                // Same layout as CFilePaths. Directories are written as stored, so any escaping
                // must already be present.
                for (int i = 0; i < _subDirectories.Count; i++)
                {
                    var filePathNonEscaped = _subDirectories[i];
                    subDirectoryPathsBuilder.AppendLine(" \\");
                    subDirectoryPathsBuilder.Append(filePathNonEscaped);
                }
                subDirectoryPathsBuilder.AppendLine();

                return subDirectoryPathsBuilder.ToString();
            }
        }

        /// <summary>
        /// Contains the source and object folder paths indexed by the object files
        /// </summary>
        public IList<FolderPair> SourceCFileFolderPaths
        {
            get
            {
                // Returns the backing list itself, not a copy, so anything added through it lands
                // in this object.
                return _srcCFileFolderPaths;
            }
        }

        /// <summary>
        /// Contains the source and object folder paths indexed by the object files
        /// </summary>
        public IList<FolderPair> SourcePreprocessingAssemblyFolderPaths
        {
            get
            {
                return _srcPreprocessingAssemblyFileFolderPaths;
            }
        }

        /// <summary>
        /// Contains the source and object folder paths indexed by the object files
        /// </summary>
        public IList<FolderPair> SourceAssemblyFolderPaths
        {
            get
            {
                return _srcAssemblyFolderPaths;
            }
        }

        /// <summary>
        /// Gets or sets full AvrApp path location.
        /// </summary>
        /// <value>full AvrApp path</value>
        public string AvrAppPath
        {
            get;
            set;
        }

        /// <summary>
        /// Is called LDFLAGS in Gnu Make File. It defines all the command line linker options
        /// </summary>
        public string LinkerCommandOptions
        {
            get;
            set;
        }

        /// <summary>
        /// Is called ArchiverCommandOptions in Gnu Make File.
        /// It defines all the command line archiver options
        /// </summary>
        public string ArchiverCommandOptions
        {
            get;
            set;
        }

        /// <summary>
        /// Defines all the command line C Compiler options
        /// </summary>
        public string CCompilerCommandOptions
        {
            get;
            set;
        }

        /// <summary>
        /// Defines all the command line Cpp Compiler options
        /// </summary>
        public string CppCompilerCommandOptions
        {
            get;
            set;
        }

        /// <summary>
        /// Defines all the command line Preprocessing Assembler options
        /// </summary>
        public string PreprocessingAssemblerCommandOptions
        {
            get;
            set;
        }

        /// <summary>
        /// Defines all the command line Assembler options
        /// </summary>
        public string AssemblerCommandOptions
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets staticLibName.
        /// </summary>
        /// <value>static Lib Name</value>
        public string StaticLibName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets executables.
        /// </summary>
        /// <value>Executables</value>
        public string Executables
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets ProjectFile Name
        /// </summary>
        /// <value>Project file name</value>
        public string ProjectFileName
        {
            get;
            set;
        }

        /// <summary>
        /// The fields are readonly, but the lists stay mutable. The Add methods only append, so
        /// call order is the order written out, and duplicates are kept.
        /// </summary>
        private readonly IList<string> _fileCPaths = new List<string>();
        private readonly IList<string> _fileLinkerPaths = new List<string>();
        private readonly IList<string> _fileDepPaths = new List<string>();
        private readonly IList<string> _filePreprocessingAssemblyPaths = new List<string>();
        private readonly IList<string> _fileAssemblyPaths = new List<string>();
        private readonly IList<string> _filePathsObj = new List<string>();
        private readonly string _outputFilePath = string.Empty;
        private readonly IList<string> _subDirectories = new List<string>();
        private readonly IList<FolderPair> _srcCFileFolderPaths = new List<FolderPair>();
        private readonly IList<FolderPair> _srcPreprocessingAssemblyFileFolderPaths = new List<FolderPair>();
        private readonly IList<FolderPair> _srcAssemblyFolderPaths = new List<FolderPair>();

        /// <summary>
        /// These are public fields, so callers can replace a whole list as well as change its
        /// items.
        /// </summary>
        public IList<string> LinkerCustomPreBuild = new List<string>();
        public IList<string> LinkerCustomPostBuild = new List<string>();
        public IList<string> ArchiverCustomPreBuild = new List<string>();
        public IList<string> ArchiverCustomPostBuild = new List<string>();
        public IList<string> CleanCustomPreBuild = new List<string>();
        public IList<string> CleanCustomPostBuild = new List<string>();

        /// <summary>
        /// No null or duplicate check. A null path appends nothing but still adds its " \"
        /// continuation line.
        /// </summary>
        public void AddCFilePath(string filePathC)
        {
            _fileCPaths.Add(filePathC);
        }

        public void AddLinkerFilePath(string filePathLinker)
        {
            _fileLinkerPaths.Add(filePathLinker);
        }

        public void AddPreprocessingAssemblyFilePath(string filePathPreprocessingAssembly)
        {
            _filePreprocessingAssemblyPaths.Add(filePathPreprocessingAssembly);
        }

        public void AddAssemblyFilePath(string filePathAssembly)
        {
            _fileAssemblyPaths.Add(filePathAssembly);
        }

        /// <summary>
        /// All languages share one dependency list, so DepFilePaths mixes C, assembly and
        /// preprocessing assembly entries in call order.
        /// </summary>
        public void AddDepFilePath(string filePathDep)
        {
            _fileDepPaths.Add(filePathDep);
        }

        public void AddObjFilePath(string filePathObj)
        {
            _filePathsObj.Add(filePathObj);
        }

        public void AddSubDirectory(string subDirectoryPath)
        {
            _subDirectories.Add(subDirectoryPath);
        }

        public string HexFlashFilePath
        {
            get;
            set;
        }

        public string HexFlashFilePathAsArgs
        {
            get;
            set;
        }

        public string HexEepromFilePath
        {
            get;
            set;
        }

        public string HexEepromFilePathAsArgs
        {
            get;
            set;
        }

        public string LssFilePath
        {
            get;
            set;
        }

        public string LssFilePathAsArgs
        {
            get;
            set;
        }

        public string AvrSizeCommandLine
        {
            get;
            set;
        }

        public string OutputFilePath
        {
            get;
            set;
        }

        public string OutputFilePathAsArgs
        {
            get;
            set;
        }

        public string AdditionalFiles
        {
            get;
            set;
        }

        /// <summary>
        /// Point to input .o files to be used by linker. Lets clone this file list to response files (.cmd)
        /// as the file names can be too long to overrun command length
        /// </summary>
        /// <param name="bQuoteFilePaths">quote file paths if true</param>
        /// <param name="bAppendNewLine">add a line break after every file path</param>
        /// <returns>the list of files as a string</returns>
        private string GetObjFilePaths(bool bQuoteFilePaths = false, bool bAppendNewLine = true)
        {   
            return ConvertPathsToSingleString(_filePathsObj, bQuoteFilePaths, bAppendNewLine);
        }

        /// <summary>
        /// Point to input .d files to be used by linker. Lets clone this file list to response files (.cmd)
        /// as the file names can be too long to overrun command length
        /// </summary>
        /// <param name="bQuoteFilePaths">quote the file paths if true</param>
        /// <returns>the dependency file list as a string</returns>
        private string GetDepFilePaths(bool bQuoteFilePaths = false)
        {
            return ConvertPathsToSingleString(_fileDepPaths, bQuoteFilePaths);
        }
        
        /// <summary>
        /// concatenate the run time .cmd to the input of the linker. This will have the list of .o files along
        /// with other commands that are too long /need to be repeed again elsewhere
        /// </summary>
        private string GetCmdFilesAsArgs()
        {
            // Replace hits every ".d" anywhere in the string, not only at the end of a path.
            // Example: dep path "Debug/main.d" gives the lines " \", "Debug/main.mk \" and
            // "Linker.cmd".
            return (GetDepFilePaths(true) + " \\\n" + Resources.LinkerAndArchiverPropertyFileName).Replace(".d", ".mk");
        }

        /// <summary>
        /// A helper method that converts the input list of file paths to a single 
        /// multi-line string.
        /// </summary>
        /// <param name="filePathList">path list</param>
        /// <param name="bQuoteFilePaths">Quote filepaths, if true</param>
        /// <param name="bAppendNewLine">Append new paths to new line, if true</param>
        /// <returns>single multi-line string with consolidated paths.</returns>
        private static string ConvertPathsToSingleString(IList<string> filePathList, bool bQuoteFilePaths = false, bool bAppendNewLine = true) 
        {
            var outputPathsStringBuilder = new StringBuilder();

            // Every entry, the first included, is preceded by " \" plus a line break, or by one
            // space. So the output starts with a separator and never ends with a dangling
            // continuation. An empty list gives an empty string.
            for (int i = 0; i < filePathList.Count; i++)
            {
                var filePathNonEscaped = filePathList[i];
                if (bQuoteFilePaths)
                {
                    // Unescape before quoting, or "a\ b" would be quoted with its backslash kept,
                    // giving "\"a\ b\"" on the command line.
                    filePathNonEscaped = MakeFileUtils.UnEscapeSpaceCharacter(filePathNonEscaped);
                    filePathNonEscaped = MakeFileUtils.QuoteStringIfSpacePresent(filePathNonEscaped);
                }

                if (bAppendNewLine)
                {
                    outputPathsStringBuilder.AppendLine(" \\");
                }
                else
                {
                    outputPathsStringBuilder.Append(" ");
                }

                outputPathsStringBuilder.Append(filePathNonEscaped);
            }

            return outputPathsStringBuilder.ToString();
        }

        public string FullPathToCCompilerTool
        {
            get;
            set;
        }

        public string FullPathToCppCompilerTool
        {
            get;
            set;
        }

        public string FullPathToAssemblerTool
        {
            get;
            set;
        }

        public string FullPathToLinkerTool
        {
            get;
            set;
        }

        public string FullPathToPreprocessingAssemblerTool
        {
            get;
            set;
        }

        public string FullPathToArchiverTool
        {
            get;
            set;
        }

        public string CCompilerFriendlyName
        {
            get;
            set;
        }

        public string CppCompilerFriendlyName
        {
            get;
            set;
        }

        public string LinkerFriendlyName
        {
            get;
            set;
        }

        public string AssemblerFriendlyName
        {
            get;
            set;
        }

        public string PreprocessingAssemblerFriendlyName
        {
            get;
            set;
        }

        public string ArchiverFriendlyName
        {
            get;
            set;
        }

        public string CCompilerVersion
        {
            get;
            set;
        }

        public string CppCompilerVersion
        {
            get;
            set;
        }

        public string LinkerVersion
        {
            get;
            set;
        }

        public string AssemblerVersion
        {
            get;
            set;
        }

        public string PreprocessingAssemblerVersion
        {
            get;
            set;
        }

        public string ArchiverVersion
        {
            get;
            set;
        }

        /// <summary>
        /// In the command templates, the output flag token is followed directly by the output
        /// folder token with no space. A flag that needs a space must carry it in its value.
        /// </summary>
        public string CCompilerOutputFileFlag
        {
            get;
            set;
        }

        public string CppCompilerOutputFileFlag
        {
            get;
            set;
        }

        public string LinkerOutputFileFlag
        {
            get;
            set;
        }

        public string AssemblerOutputFileFlag
        {
            get;
            set;
        }

        public string PreprocessingAssemblerOutputFileFlag
        {
            get;
            set;
        }

        public string ArchiverOutputFileFlag
        {
            get;
            set;
        }
    }
}
