/*
 * Creates the three local component management services. The repository handler is wired to the
 * shell's status service and DTE, and the composer to the file hasher from
 * FileContentHashCalculator.
 */
using ObvaFen.Services;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Utils;
using TeltarexPackManagerWrapper;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    public static class LocalComponentManagerFactory
    {
        public static IProjectComponentHandler CreateProjectComponentHandler(IProjectHandle projectHandle)
        {
            return new ProjectComponentHandler(projectHandle);
        }

        public static IRepoComponentHandler CreateRepoComponentHandler(IComponentServiceProvider componentServiceProvider)
        {
            return new RepoComponentHandler(componentServiceProvider,
                ATServiceProvider.StatusService,
                ShellServices.DTE());
        }

        /// <summary>
        /// Each call returns a new composer, so its set of built components is not shared with
        /// other composers.
        /// </summary>
        public static IProjectComponentComposer CreateProjectComponentComposer(string defaultRepoLocation)
        {
            return new ObjectGraphComposer(defaultRepoLocation, FileContentHashCalculator.GetHasher());
        }
    }
}
