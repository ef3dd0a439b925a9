using System.Text;
using zaldaNia.Algorithms;

/// <summary>
/// Shortens the paths of an orthogonal shape graph after its shapes are assigned: inside the shape
/// of an edge, a turn followed by the opposite turn (a zigzag such as "^>^") is straightened into
/// one segment ("^"). The first and last direction of every shape stay, so the angles at the
/// nodes and the turn sums of the faces do not change.
/// </summary>
/// <remarks>
/// Edges flagged under <see cref="FixedPathsDpKey"/> on the graph, such as the edges of edge groups,
/// keep their shapes.
/// </remarks>
internal static class PathCompactor
{
  /// <summary>
  /// Flags the edges whose shapes must stay as they are.
  /// </summary>
  public static readonly EdgeDpKey<bool> FixedPathsDpKey = new EdgeDpKey<bool>(typeof (PathCompactor), "FixedPathsDpKey");

  public static void Compact(OrthogonalShapeGraph shapeGraph)
  {
    Graph graph = shapeGraph.GetGraph();
    IDataProvider fixedEdges = graph.GetDataProvider((object) FixedPathsDpKey);
    IEdgeCursor edgeCursor = graph.GetEdgeCursor();
    while (edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      edgeCursor.Next();
      Edge dualEdge = shapeGraph.GetDualEdge(edge);
      if (fixedEdges != null && (fixedEdges.GetBool(edge) || dualEdge != null && fixedEdges.GetBool(dualEdge)))
        continue;
      string shape = shapeGraph.GetEdgeShape(edge);
      if (shape == null || shape.Length < 3)
        continue;
      string compacted = PathCompactor.RemoveZigzags(shape);
      if (compacted.Length != shape.Length)
      {
        shapeGraph.SetEdgeShape(edge, compacted);
        shapeGraph.ReverseEdgeShape(edge);
      }
    }
  }

  /// <summary>
  /// Removes each pair of opposite turns until none is left: "^>^" gives "^", "^>^<^" gives "^",
  /// while "^>_" (two right turns) stays.
  /// </summary>
  internal static string RemoveZigzags(string shape)
  {
    StringBuilder path = new StringBuilder(shape);
    int index = 1;
    while (index + 1 < path.Length)
    {
      OrthogonalDirection before = OrthogonalDirection.FromSymbol(path[index - 1]);
      OrthogonalDirection after = OrthogonalDirection.FromSymbol(path[index + 1]);
      // The segments around the middle one point the same way exactly when its two turns cancel.
      if (before.IsSameDirection(after) && !before.IsParallelTo(OrthogonalDirection.FromSymbol(path[index])))
      {
        path.Remove(index, 2);
        // The merged segment may now close an earlier zigzag.
        index = System.Math.Max(1, index - 1);
      }
      else
        ++index;
    }
    return path.ToString();
  }
}
