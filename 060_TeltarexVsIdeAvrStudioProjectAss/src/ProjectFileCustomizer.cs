using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// Fills the project template's tokens that depend on the device and on the new project.
    /// </summary>
    public static class ProjectFileCustomizer
    {
        public static void PerformCustomChangesToProjectFile(ref Dictionary<string, string> replacements, string device, bool overwrite)
        {
            Set(replacements, "$avrdevice$", device ?? string.Empty, overwrite);
            Set(replacements, "$projectguid$", Guid.NewGuid().ToString("B").ToUpperInvariant(), overwrite);
        }

        private static void Set(Dictionary<string, string> replacements, string token, string value, bool overwrite)
        {
            if (overwrite || !replacements.ContainsKey(token))
            {
                replacements[token] = value;
            }
        }
    }
}
