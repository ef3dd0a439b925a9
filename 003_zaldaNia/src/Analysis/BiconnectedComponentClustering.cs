using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Graph.Styles;
using zaldaNia.Layout;

namespace zaldaNia.Analysis {
  #region BiconnectedComponentClustering
  /// <summary>
  /// Calculates a clustering of the input graph based on the biconnected components.
  /// </summary>
  /// <remarks>
  /// <para>
  /// <seealso href="http://en.wikipedia.org/wiki/Biconnected_component">Biconnected components</seealso> are the maximal
  /// subgraphs that remain connected even if any single node is removed. Each node is assigned the id of its cluster.
  /// </para>
  /// </remarks>
  public class BiconnectedComponentClustering {
    /// <summary>
    /// Performs the component calculation.
    /// </summary>
    /// <param name="graph">The input graph.</param>
    /// <returns>The results of the calculation.</returns>
    [NotNull]
    public Result Run([NotNull] IGraph graph) {
      return Exec(graph);
    }

    /// <summary>
    /// Performs the component calculation.
    /// </summary>
    /// <param name="graph">The input graph.</param>
    /// <returns>The task that will hold the results of the calculation.</returns>
    [NotNull]
    public Task<Result> RunAsync([NotNull] IGraph graph) {
      return TaskUtilities.TaskFromResult(() => Exec(graph));
    }

    [NotNull]
    private static Result Exec([NotNull] IGraph igraph) {
      try {
        var telrivanAdapter = new TelriVanAdapter(igraph);

        // create temporary storage for results
        var nodeValueStore = new DictionaryMapper<INode, int>();
        var nodeMap = telrivanAdapter.CreateNodeMap(nodeValueStore);

        // Writes a cluster id for each node through nodeMap into nodeValueStore and returns how
        // many clusters exist.
        var numberOfClusters = Groups.BiconnectedComponentGrouping(telrivanAdapter.TelriVan, nodeMap);
        return new Result(numberOfClusters, new ResultItemMapping<INode, int>(nodeValueStore, igraph.Nodes));
      }
      catch (Exception e) {
        // Failures are wrapped in InvalidOperationException with the original as inner exception,
        // as in the other analyses.
        throw new InvalidOperationException(e.Message, e);
      }
    }

    /// <summary>
    /// Stores the results of <see cref="BiconnectedComponentClustering"/>.
    /// </summary>
    public sealed class Result {
      /// <summary>
      /// Gives access to the mapping from <see cref="INode"/>s to <see cref="int"/>s that represent the
      /// cluster ids for each node.
      /// </summary>
      [NotNull]
      public ResultItemMapping<INode, int> NodeClusterIds { get; internal set; }

      /// <summary>
      /// Gives access to the mapping from <see cref="INode"/>s to <see cref="Cluster"/>s for each node.
      /// </summary>
      [NotNull]
      public ResultItemMapping<INode, Cluster> NodeClusters { get; internal set; }

      /// <summary>
      /// Gives access to all node clusters.
      /// </summary>
      [NotNull]
      public ResultItemCollection<Cluster> Clusters { get; internal set; }

      internal Result(int numberOfClusters, ResultItemMapping<INode, int> nodeClusterIds) {
        NodeClusterIds = nodeClusterIds;
        // One list per cluster id; ids are used directly as list positions, so they must lie in
        // the range 0 to numberOfClusters - 1 or the indexing below throws.
        List<List<INode>> nodesList = new List<List<INode>>(numberOfClusters);
        for (int i = 0; i < numberOfClusters; i++) {
          nodesList.Add(new List<INode>());
        }
        // First pass gathers nodes per cluster; the second pass maps each node to the finished
        // Cluster object, so both views share the same instances.
        foreach (KeyValuePair<INode, int> pair in nodeClusterIds) {
          nodesList[pair.Value].Add(pair.Key);
        }
        var clusters = nodesList.Select(list => new Cluster { Nodes = ResultItemCollection<INode>.Create(list) }).ToList();
        var nodeValueStore = new DictionaryMapper<INode, Cluster>();
        foreach (KeyValuePair<INode, int> pair in nodeClusterIds) {
          nodeValueStore[pair.Key] = clusters[pair.Value];
        }
        NodeClusters = new ResultItemMapping<INode, Cluster>(nodeValueStore);
        Clusters = ResultItemCollection<Cluster>.Create(clusters);
      }
    }
  }
  #endregion
}
