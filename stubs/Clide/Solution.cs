// Stand-in for the shell automation library (outside code, not served by any registry): the nodes of
// the solution explorer.
using System.Collections.Generic;

namespace Clide.Solution
{
    public interface ISolutionExplorerNode
    {
        string DisplayName { get; }

        IEnumerable<ISolutionExplorerNode> Nodes { get; }
    }

    public interface IProjectNode : ISolutionExplorerNode
    {
    }

    public interface IItemNode : ISolutionExplorerNode
    {
    }

    /// <summary>The host's solution explorer.</summary>
    public interface ISolutionExplorer
    {
    }

    internal class SolutionExplorer : ISolutionExplorer
    {
    }
}
