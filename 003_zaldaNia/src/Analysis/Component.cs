using zaldaNia.Annotations;
using zaldaNia.Graph;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// A strongly connected component found by <see cref="StronglyConnectedComponents"/>.
  /// </summary>
  public sealed class Component
  {
    internal Component()
    {
    }

    /// <summary>
    /// Gets the nodes of this component.
    /// </summary>
    [NotNull]
    public ResultItemCollection<INode> Nodes { get; internal set; }

    /// <summary>
    /// Gets the edges whose source and target both lie in this component.
    /// </summary>
    [NotNull]
    public ResultItemCollection<IEdge> InducedEdges { get; internal set; }
  }
}
