using zaldaNia.Algorithms;

/// <summary>
/// Puts the nodes of a graph in the order in which a circular layout places them on the circle.
/// </summary>
public interface INodeSequencer
{
    /// <summary>Returns a cursor over the nodes of the graph in circle order.</summary>
    INodeCursor Nodes(Graph graph);
}
