namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    using System.Collections.Generic;

    using Microsoft.VisualStudio.Shell.Interop;

    /// <summary>
    /// This interface would be extract minimal functionality from VSMultipleFileGenerator.
    /// There should be no such file generation functionality in Platform.
    /// </summary>
    public interface IVsMultipleFileGenerator : IVsSingleFileGenerator
    {
        /// <summary>
        /// Gets the file extensions that is supported by file generator.
        /// </summary>
        /// <returns>supported file types</returns>
        IEnumerable<FileExtension> GetSupportedFileExtensions();

        /// <summary>
        /// Determines whether file generator is available and can generate file for the resource.
        /// </summary>
        /// <returns>true if available</returns>
        bool IsSingleFileCodeGenerationEnabled();

        /// <summary>
        /// Gets a list of preferred ouput file names that are supported by file generator.
        /// </summary>
        /// <returns>list of output ids</returns>
        IDictionary<string, string> GetPreferredFileNames();
    }
}
