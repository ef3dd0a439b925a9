/*
 * Declares per-edge info: an id, an EdgeType and the represented edge.
 */
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Multipage
{
  public interface IEdgeInfo
  {
    object Id { get; }

    EdgeType Type { get; }

    Edge RepresentedEdge { get; }
  }
}
