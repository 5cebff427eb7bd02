namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Threading;

    using global::ObvaFen.Services;
    using global::ObvaFen.Utilities.Shell;
    using Teltarex.VsIde.AvrStudio.Project.Management.SolutionFileUpgrader;
    using Teltarex.VsIde.AvrStudio.Utils;

    using EnvDTE;

    using Microsoft.VisualStudio.Project;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;

    /// <summary>
    /// Extends ProjectFactory in VSPackage framework to add functionality of resolving upgraded
    /// project to open for available legacy solution file.
    /// </summary>
    public abstract class ProjectFactoryEx : ProjectFactory, IVsAsynchronousProjectCreate
    {
        /// <summary>
        /// Initializes a new instance of the ProjectFactoryEx class.
        /// </summary>
        /// <param name="package">VsPackage which need project factory</param>
        protected ProjectFactoryEx(Package package)
            : base(package)
        {
        }

        /// <summary>
        /// Legacy .avrsln files are upgraded and reopened instead of loaded, and other missing
        /// files are mapped to a valid project file before the base factory runs.
        /// </summary>
        protected override void CreateProject(string fileName, string location, string name, uint flags, ref Guid projectGuid, out IntPtr project, out int canceled)
        {
            try
            {
                project = IntPtr.Zero;
                // When a legacy solution is being upgraded, no project is created here and the
                // load is reported as cancelled.
                if (HandleLegacySolutionFile(fileName))
                {
                    canceled = 1; // user cancel loading of solution.
                    return;
                }

                // In case of opening project through Team System project file -
                // <projectname>.<projectkind>.lsproj throws exception (not really a error case)
                // before loading project. There might be some other file in future which needs
                // exception handling. Check for project file existence to validate file passed.
                if (!File.Exists(fileName))
                {
                    // The file name is replaced with the result of GetValidProjectFile, and that
                    // name is what the base factory receives.
                    fileName = Microsoft.VisualStudio.Project.Utilities.GetValidProjectFile(fileName);
                    if (File.Exists(fileName))
                    {
                        // Only project files that exist after the mapping are cached.
                        CacheSolutionAndProject(fileName);
                    }
                }

                base.CreateProject(fileName, location, name, flags, ref projectGuid, out project, out canceled);
            }
            catch (Exception ex)
            {
                // The message is also written to the output window, and the exception is rethrown
                // so the caller still sees the failure.
                ATServiceProvider.StatusService.WriteOutputWindow(ex.Message);
                throw;
            }
            finally
            {
                // Runs on success, cancel and failure alike, so this flag is always true once a
                // project create attempt ends.
                SystemState.GlobalComponentActionStates.OpenMainFileWhenAddingComponent = true;
            }
        }

        /// <summary>
        /// Keeps project names for one solution only. When the open solution's name differs
        /// (ignoring case), the cache is cleared and rebased on it first.
        /// </summary>
        private static void CacheSolutionAndProject(string fileName)
        {
            DTE dteInstance = ShellServices.DTE();
            if (dteInstance != null)
            {
                if (
                    !string.Equals(dteInstance.Solution.FullName, CachedSolutionProject.SolutionFullName, StringComparison.OrdinalIgnoreCase))
                {
                    CachedSolutionProject.CleanUp();
                    CachedSolutionProject.SolutionFullName = dteInstance.Solution.FullName;
                }

                // Duplicate names are not filtered here. The stored name has no extension, so
                // "a\b.cproj" is stored as "b".
                CachedSolutionProject.ProjectNames.Add(Path.GetFileNameWithoutExtension(fileName));
            }
        }

        /// <summary>
        /// Handles legacy solution file if user is opening old solution file
        /// </summary>
        /// <param name="slnFile">solution file name with full path</param>
        /// <returns>true if legacy solution opened</returns>
        private bool HandleLegacySolutionFile(string slnFile)
        {
            // The extension check is case-sensitive, so ".AVRSLN" is not treated as legacy.
            if (!slnFile.EndsWith(".avrsln"))
            {
                return false; // not a legacy file.
            }

            return DoUpgradeAndOpenSolutionFile(slnFile);
        }

        /// <summary>
        /// Does upgrade and opens user selected solution file
        /// </summary>
        /// <param name="oldSlnFile">Old solution file name</param>
        /// <returns>true if sulition opened</returns>
        private bool DoUpgradeAndOpenSolutionFile(string oldSlnFile)
        {
            try
            {
                AvrSlnFileUpgrader fileUpgrader = new AvrSlnFileUpgrader(oldSlnFile);
                // CreateObvaFenSln writes the upgraded solution, and its existence on disk
                // is the only success test below.
                fileUpgrader.CreateObvaFenSln();

                string upgradedSlnFile = fileUpgrader.ObvaFenSlnFile;
                if (File.Exists(upgradedSlnFile))
                {
                    // Opens the solution file again to make sure every projects are loaded via
                    // ProjectFactoryEx
                    Dispatcher.CurrentDispatcher.BeginInvoke(
                        (Action)
                        (() =>
                         {
                             // Reopen the upgraded solution silently.
                             IVsSolution vsSolution =
                                 Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
                             if (vsSolution != null)
                             {
                                 vsSolution.OpenSolutionFile(
                                     (uint)__VSSLNOPENOPTIONS.SLNOPENOPT_Silent,
                                     upgradedSlnFile);
                             }
                         }));

                    // Returns true as soon as the reopen is queued, whether or not the later
                    // reopen succeeds.
                    return true;
                }
            }
            catch (Exception e)
            {
                // Upgrade failures are reported and not rethrown, so the caller falls through to a
                // normal project load.
                ATServiceProvider.StatusService.ReportStatus(new Status(21500, StatusSeverity.Error, "Error occurred during opening legacy AVR Studio solution." + e.Message));
            }

            // Also reached when no upgraded file was produced.
            return false;
        }
    }
}
