namespace ObvaFen.Extensibility.Toolchain
{
    using System.Collections.Generic;

    /// <summary>
    /// A class that serves as base for all resources shown in Navigation View pane.
    /// </summary>
    public interface INavigationViewData
    {
        /// <summary>
        /// Text displayed in the list view.
        /// </summary>
        string File { get; set; }

        /// <summary>
        /// First column of the list view.
        /// </summary>
        string AbsolutePath { get; set; }
    }

    /// <summary>
    /// This interface defines methods that a toolchain can optionally implement to support specific
    /// output file information. This information can be extracted from the output file of project and displayed
    /// along with file navigation window.
    /// </summary>
    public interface INavigationViewInformation
    {
        /// <summary>
        /// This method returns the list of label data objects that Studio will query from the toolchain.
        /// </summary>
        /// <returns>List of labels that toolchain wishes to expose.</returns>
        IList<LabelsNavigationViewData> GetLabels();

        /// <summary>
        /// This method returns the list of output data objects that Studio will query from the toolchain.
        /// </summary>
        /// <returns>List of output files that toolchain wishes to expose.</returns>
        IList<OutputNavigationViewData> GetOutputFiles();

        /// <summary>
        /// This method returns the list of external dependency data objects that Studio will query from the toolchain.
        /// </summary>
        /// <returns>List of external dependency files that toolchain wishes to expose.</returns>
        IList<DependenciesNavigationViewData> GetExternalDependencyFiles();
    }
}
