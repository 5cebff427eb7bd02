/// <summary>
/// Names two traversal orders a caller can pick: breadth-first or depth-first.
/// </summary>
internal enum TraverseKind
{
    BreadthFirst,
    DepthFirst,
}
