using EnvDTE;
using ObvaFen.Services;

namespace ObvaFen.Project.Arduino
{
    /// <summary>
    /// The generated projects as the solution holds them.
    /// </summary>
    internal static class ProjectHandleStartup
    {
        /// <summary>
        /// The solution's project whose automation object is the handle.
        /// </summary>
        internal static EnvDTE.Project First(this IProjectHandle projectHandle)
        {
            var dte = ATServiceProvider.GetService<Microsoft.VisualStudio.Shell.Interop.SDTE, DTE>();
            foreach (EnvDTE.Project project in dte.Solution.Projects)
            {
                if (project.Object == projectHandle)
                {
                    return project;
                }
            }
            return null;
        }

        internal static void SetStartupProject(this EnvDTE.Project project)
        {
            project.DTE.Solution.SolutionBuild.StartupProjects = project.UniqueName;
        }
    }

    /// <summary>
    /// Errors of the import, into the studio log.
    /// </summary>
    internal static class Logger
    {
        internal static void Error(string message, System.Exception exception)
        {
            ObvaFen.Internal.Logger.LogError(message, exception);
        }
    }
}
