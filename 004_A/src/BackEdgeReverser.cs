/// <summary>
/// Makes a graph agree with a numeric node order by reversing each edge whose source value in the
/// order map is greater than its target value. It returns those edges so that a later
/// RestoreReversedEdges call with the same list can flip them back. Edges whose ends have equal
/// values, such as self-loops, stay untouched, and the private constructor leaves only the static
/// methods usable.
/// </summary>
internal class BackEdgeReverser
{
    private BackEdgeReverser()
    {
    }

    public static zaldaNia.Algorithms.EdgeList ReverseBackEdges(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.INodeMap order)
    {
        zaldaNia.Algorithms.EdgeList edgeList = new zaldaNia.Algorithms.EdgeList();
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
            if (order.GetInt(edge.Source) > order.GetInt(edge.Target))
            {
                graph.ReverseEdge(edge);
                edgeList.Push(edge);
            }
            edgeCursor.Next();
        }
        return edgeList;
    }

    public static void RestoreReversedEdges(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.EdgeList reversedEdges)
    {
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = reversedEdges.Edges();
        while (edgeCursor.Ok)
        {
            graph.ReverseEdge(edgeCursor.Edge);
            edgeCursor.Next();
        }
    }
}
