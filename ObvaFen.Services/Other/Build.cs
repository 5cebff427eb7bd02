using System;
using System.Collections.Generic;
using Microsoft.Build.Framework;
using ObvaFen.Extensibility.Toolchain;

namespace ObvaFen.Services
{
    /// <summary>
    /// Service id of the makefile builder service.
    /// </summary>
    public interface SMakeFileBuilderService
    {
    }

    /// <summary>
    /// Writes the makefile of a project build and tells where make and the shell utilities are.
    /// </summary>
    public interface IMakeFileBuilderService
    {
        void GenerateMakeFile(IToolchain toolchain, AVRTaskInfo avrTaskInfo);

        string FullPathToBuilder { get; }

        string ShellUtilsPath { get; }
    }

    /// <summary>
    /// What a build task knows of the project it builds.
    /// </summary>
    public class AVRTaskInfo
    {
        public string Project { get; set; }

        public string ProjectFile { get; set; }

        public string ToolchainSettings { get; set; }

        public ITaskItem[] ContentList { get; set; }

        public ITaskItem[] FolderList { get; set; }

        public ITaskItem[] MiscList { get; set; }

        public ITaskItem[] ProjectReferences { get; set; }

        public string Directory { get; set; }

        public string Device { get; set; }

        public string Configuration { get; set; }

        public string OutputFile { get; set; }

        public string OutputType { get; set; }

        public Language Language { get; set; }

        public Dictionary<string, string> CustomInfo { get; set; }

        public Dictionary<string, string> ReplaceableProjectProperties { get; set; }

        public string ToolchainFlavour { get; set; }
    }

    public class MakeFileGenFailureException : Exception
    {
        public MakeFileGenFailureException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The command lines of a build, clean, rebuild or single-file compile.
    /// </summary>
    public interface IBuildCommandLineGenerator
    {
        string GetBuildCommandLine();

        string GetCleanCommandLine();

        string GetRebuildCommandLine();

        string GetCompileCommandLine();
    }
}
