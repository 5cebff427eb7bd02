/*
 * Holds the names of a project's build dependencies in a public field.
 */
using System.Collections.Generic;

namespace ProjectImporter.Core.ProjectConfig
{
    public class AVRStudio5BuildDependencySettings
    {
        public IEnumerable<string> BuildDependencies;
    }
}
