/*
 * Declares the operations for managing project references and toolchain libraries: listing the
 * available and existing ones, persisting or removing project reference nodes, adding or removing
 * assembly references through LibraryAction, and copying and pasting a library.
 */
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference
{
    public interface IReferenceManager
    {
        IEnumerable<ProjectReference> GetAllAvailableProjectReferences();

        IEnumerable<ProjectReference> GetExistingProjectReferences();

        void PersistProjectReferenceNodes(IEnumerable<ProjectReference> references);

        void RemoveProjectReferenceNodes(IEnumerable<ProjectReference> references);

        /// <summary>
        /// The LibraryAction argument selects between adding and removing the given libraries, and
        /// reloadUI defaults to true when callers omit it.
        /// </summary>
        void ModifyAssemblyReferences(IEnumerable<ToolchainLibrary> assemblyReferences, LibraryAction libraryAction, bool reloadUI = true);

        IEnumerable<ToolchainLibrary> GetAllAvailableToolchainLibraries();

        IEnumerable<ToolchainLibrary> GetExistingToolchainLibraries();
       
        /// <summary>
        /// Records a library as the recently copied one, and PasteLibrary is the matching operation
        /// that consumes it.
        /// </summary>
        void SetAsRecentlyCopiedReference(string libname, string libpath, System.Guid pguid, bool isprojlib = false);

        void PasteLibrary();
	}

    public enum LibraryAction
    {
        Add,
        Remove
    }
}
