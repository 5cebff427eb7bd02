using System;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference
{
    /// <summary>
    /// The library reference last copied in the solution explorer, for a paste into a project.
    /// </summary>
    public static class ReferenceCopyState
    {
        public static string LibName { get; set; }

        public static string LibPath { get; set; }

        public static Guid ProjGuid { get; set; }

        public static bool IsProjLib { get; set; }

        public static bool IsValidCopyState()
        {
            return !string.IsNullOrEmpty(LibName) && !string.IsNullOrEmpty(LibPath);
        }
    }
}
