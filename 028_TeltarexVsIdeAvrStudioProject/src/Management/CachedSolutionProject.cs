using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// Cached solution project related information.
    /// </summary>
    public static class CachedSolutionProject
    {
        /// <summary>
        /// Starts with an empty name and an empty list so readers never see null before the first
        /// assignment.
        /// </summary>
        static CachedSolutionProject()
        {
            SolutionFullName = string.Empty;
            ProjectNames = new System.Collections.Generic.List<string>();
        }

        /// <summary>
        /// Gets or sets the solution full name.
        /// </summary>
        /// <value>
        /// The solution full name.
        /// </value>
        public static string SolutionFullName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the project names.
        /// </summary>
        /// <value>
        /// The project names.
        /// </value>
        public static List<string> ProjectNames
        {
            // The setter is public, so a caller can replace the list; CleanUp clears whichever
            // list is current at that moment.
            get;
            set;
        }

        /// <summary>
        /// Releases resources.
        /// </summary>
        public static void CleanUp()
        {
            // Clears the list in place, so anyone holding a reference to the list sees it emptied
            // as well.
            SolutionFullName = String.Empty;
            ProjectNames.Clear();
        }
    }
}
