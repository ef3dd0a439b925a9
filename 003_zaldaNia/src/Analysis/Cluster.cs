using zaldaNia.Annotations;
using zaldaNia.Graph;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// A cluster found by a clustering job (<see cref="KMeansClustering"/>,
  /// <see cref="HierarchicalClustering"/>, <see cref="BiconnectedComponentClustering"/>).
  /// </summary>
  /// <remarks>
  /// Clusters are compared by reference; the result of a job maps each node to its cluster.
  /// </remarks>
  public sealed class Cluster
  {
    internal Cluster()
    {
    }

    /// <summary>
    /// Gets the nodes of this cluster.
    /// </summary>
    [NotNull]
    public ResultItemCollection<INode> Nodes { get; internal set; }
  }
}
