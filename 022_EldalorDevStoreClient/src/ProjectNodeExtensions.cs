/*
 * Finds a project's VSIX manifest item by display name; its presence marks a VSIX project.
 */
using Clide.Solution;
using System.Linq;

namespace Eldalor.DevStore.Client
{
    internal static class ProjectNodeExtensions
    {
        internal const string VsixManifestName = "source.extension.vsixmanifest";

        internal static IItemNode FindVsixManifest(this IProjectNode project)
        {
            // Direct children come first, so a root-level manifest needs no tree walk.
            var manifest = project.Nodes
                .OfType<IItemNode>()
                .FirstOrDefault(x => x.DisplayName == VsixManifestName);

            if (manifest == null)
            {
                // Otherwise the first depth-first match wins; no match yields null.
                manifest = project.Nodes
                                .Traverse(TraverseKind.DepthFirst, item => item.Nodes)
                                .OfType<IItemNode>()
                                .FirstOrDefault(x => x.DisplayName == VsixManifestName);
            }
            return manifest;
        }

        internal static bool IsVsixProject(this IProjectNode project)
        {
            return FindVsixManifest(project) != null;
        }
    }
}
