using System.Collections;
using System.Collections.Generic;
using zaldaNia.Annotations;
using zaldaNia.Graph;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// The nodes along a path given by its edges: the start node, then the node at the other end of
  /// each edge in turn. Computed on every enumeration, so it follows the edge sequence.
  /// </summary>
  internal sealed class Nodes : IEnumerable<INode>
  {
    [NotNull]
    private readonly IEnumerable<IEdge> edges;
    [NotNull]
    private readonly INode start;

    internal Nodes([NotNull] IEnumerable<IEdge> edges, [NotNull] INode start)
    {
      this.edges = edges;
      this.start = start;
    }

    public IEnumerator<INode> GetEnumerator()
    {
      INode current = start;
      yield return current;
      foreach (IEdge edge in edges)
      {
        // Works for paths that follow or run against edge directions alike.
        current = (INode) edge.Opposite(current);
        yield return current;
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
