namespace ObvaFen.Extensibility.Toolchain
{
    using System.Collections.Generic;

    /// <summary>
    /// This enumerated value specifies when a particular Build Activity will take place during a build run.
    /// </summary>
    public enum BuildOrder
    {
        /// <summary>
        /// Post everything
        /// </summary>
        PostLink,
        /// <summary>
        /// Values are implicit and counted from 0 in declaration order, so PostLink is 0 and is
        /// default(BuildOrder). Inserting or reordering members shifts every later value.
        /// </summary>
        PostArchive,
        PostClean,

        /// <summary>
        /// Post compile's
        /// </summary>
        PostCompile,
        PostCompileOnCompileSuccessful,
        PostCompileOnCompileFailure,

        /// <summary>
        /// Post assembler's
        /// </summary>
        PostAssembler,
        PostAssemblerOnAssemblerSuccessful,
        PostAssemblerOnAssemblerFailure,

        /// <summary>
        /// Post link's
        /// </summary>
        PostLinkOnLinkSuccessful,
        PostLinkOnLinkFailure,

        /// <summary>
        /// Post Archive
        /// </summary>
        PostArchiveOnArchiveSuccessful,
        PostArchiveOnArchiveFailure,
        Post = PostLink,
        PostBuild = PostLink,
        AfterBuild = PostLink,
        StandardOutputFileGeneration = PostLink
    }

    /// <summary>
    /// This interface is provided by individual toolchains to allow for more freedom during
    /// a build run. This particular interface is meant to provide information that is *specific*
    /// to a tool during be able to complete a Build (assuming the others are successful.)
    /// </summary>
    public interface IBuildInformation
    {
        /// <summary>
        /// This method returns the build activities to be performed when this tool is being
        /// The activity is used to do toolchain-specific operations like convert a .elf to .hex
        /// or print the memory usage and a host of other operations.
        /// </summary>
        IEnumerable<BuildActivity> GetCustomBuildActivities(string toolchainSettings, string deviceName);

        /// <summary>
        /// This method returns a build log output parser that Studio will query for every line that is printed
        /// in the Build Output window.
        /// </summary>
        IBuildOutputLogParser GetBuildLogOutputParser();
    }
}
