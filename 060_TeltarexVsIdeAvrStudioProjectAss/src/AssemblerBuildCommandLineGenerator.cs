/*
 * Builds the argument strings that RunAssemblerTask passes to the assembler, or to the clean tool,
 * when the project has no external makefile. The constructor asks the task's toolchain for
 * assembler options once, using the task's ToolchainSettings and AvrDevice. Build and clean lines
 * then go through ReplaceBuildCommandLine, which swaps $(...) tokens for task property values.
 * Compile and rebuild return empty strings, because the whole project is assembled from its single
 * entry file.
 */
using ObvaFen.Extensibility.Properties;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Common;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Properties;
using Teltarex.VsIde.AvrStudio.Utils;
using System;
using System.IO;


namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    internal class AssemblerBuildCommandLineGenerator : IBuildCommandLineGenerator
    {
        private readonly RunAssemblerTask _task;

        /// <summary>
        /// Computed once in the constructor; GetBuildCommandLine takes its CommandLine and
        /// GetIncludeFileName takes its IncludeFile.
        /// </summary>
        private readonly AssemblerToolchainOptions _assemblerToolchainOptions;


        public AssemblerBuildCommandLineGenerator(RunAssemblerTask assemblerTask)
        {
            _task = assemblerTask;

            // The task resolves Toolchain lazily, and it stays null when the toolchain service is
            // absent or the name and flavour pair is not found, so construction fails here before
            // any token is expanded.
            if (_task.Toolchain != null)
            {
                _assemblerToolchainOptions = _task.Toolchain.CreateAssemblerToolchainOptions(
                                                _task.ToolchainSettings,
                                                _task.AvrDevice);
            }
            else
            {
                throw new InvalidOperationException("Toolchain value is null");
            }
        }

        public string GetBuildCommandLine()
        {
            var computedCommandLine = _assemblerToolchainOptions.CommandLine;
            return ReplaceBuildCommandLine(computedCommandLine);
        }

        /// <summary>
        /// Each token includes its closing parenthesis, so $(OutputFile) never matches inside
        /// $(OutputFileName) or $(OutputFileNameWithFullPath), and the order of the Replace calls
        /// does not change the result. Example: Directory C:\P, Configuration Debug and
        /// OutputFileName app.hex turn $(OutputDir) into C:\P\Debug and
        /// $(OutputFileNameWithFullPath) into C:\P\Debug\app.hex, while $(rm_Executable) is removed
        /// entirely.
        /// </summary>
        private string ReplaceBuildCommandLine(string computedCommandLine)
        {
            var outputDirPath = Path.Combine(_task.Directory, _task.Configuration);
            computedCommandLine = computedCommandLine.Replace("$(ProjectName)", _task.Project)
                                                     .Replace("$(Configuration)", _task.Configuration)
                                                     .Replace("$(EntryFile)", _task.EntryFile)
                                                     .Replace("$(OutputDir)", outputDirPath)
                                                     .Replace("$(OutputFile)", _task.OutputFileName)
                                                     .Replace("$(OutputFileName)", _task.OutputFileName)
                                                     .Replace("($IncludeFile)", GetIncludeFileName())
                                                     .Replace("$(rm_Executable)", string.Empty)
                                                     .Replace("$(ProjectDirecotry)", _task.Directory)
                                                     .Replace("$(OutputFileNameWithFullPath)", Path.Combine(outputDirPath,_task.OutputFileName));
            return computedCommandLine.NormalizePackPath();
        }
        

        private string GetIncludeFileName()
        {
            return _assemblerToolchainOptions.IncludeFile;
        }

        /// <summary>
        /// The first custom build activity whose order is PostClean wins, and its command goes
        /// through the same token expansion as a build line. Without one, the result is arguments
        /// for rm.exe, which RunAssemblerTask picks as the tool while cleaning. For C:\P, Debug and
        /// app.hex this gives -rf  "C:\P\Debug\app.hex", with the path quoted so that spaces
        /// survive.
        /// </summary>
        public string GetCleanCommandLine()
        {
            var activities = ((IToolchain)_task.Toolchain).GetBuildInformationProvider().GetCustomBuildActivities(
                _task.ToolchainSettings,
                _task.AvrDevice);

            foreach (var activity in activities)
            {
                if (activity.BuildOrder == BuildOrder.PostClean)
                {
                    var generatedCommandLine = activity.GetActivityAsExecutableCommand();
                    return ReplaceBuildCommandLine(generatedCommandLine);
                }
            }
            var cleanOutDir = Path.Combine(_task.Directory, _task.Configuration);
            var cleanAllOutputFiles = " \"" + Path.Combine(cleanOutDir, _task.OutputFileName)+ "\" ";

            var result = "-rf " + cleanAllOutputFiles;
            return result;
        }

        public string GetRebuildCommandLine()
        {
            /* Not required since we Clean and then Compile the File */
            return string.Empty;
        }

        public string GetCompileCommandLine()
        {
            /* Not required for Assembler since we have one file entire project is assembled */
            return string.Empty;

        }

        /// <summary>
        /// Sets the process-wide AVR_INCLUDEPATH variable to the Include folder beside path; for
        /// example, C:\T\bin gives C:\T\bin\..\Include. Because the variable is process-scoped, it
        /// outlives this generator.
        /// </summary>
        private static void SetIncludePath(string path)
        {
            var includePath = Path.Combine(path, "..\\Include");
            Environment.SetEnvironmentVariable("AVR_INCLUDEPATH", includePath, EnvironmentVariableTarget.Process);
        }
    }
}
