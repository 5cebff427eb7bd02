using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions
{
    /// <summary>
    /// Single entry point for getting an action handler; every project gets the same handler type
    /// with the real file system, the hasher and the pack repo manager.
    /// </summary>
    public static class ComponentProjectActionFactory
    {
        // creates a project action handler based on the project type
        public static IProjectActionHandler CreateProjectActionHandler(IProjectHandle projectHandle)
        {
            // for now only one action handler is there
            return new ProjectActionHandler(projectHandle, new FileAndDirectoryIO(), FileContentHashCalculator.GetHasher(), ATServiceProvider.PackService.PackRepoManager);
        }
    }
}
