using System;
using System.ComponentModel;
using System.Threading.Tasks;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Graph.Styles;
using zaldaNia.Layout;
using zaldaNia.Utils;

namespace zaldaNia.Analysis {
  #region BetweennessCentrality
  /// <summary>
  /// Defines a method that calculates node and edge betweenness centrality indices for a given graph (<see cref="IGraph"/>).
  /// </summary>
  /// <remarks>
  /// <para>
  /// Centrality indices indicate the importance of components in a graph. Betweenness centrality is based on shortest
  /// paths through a graph: The betweenness of a node is defined as the number of shortest paths that lead through that
  /// node, while the betweenness of an edge is defined as the number of shortest paths that contain that edge (see
  /// <see cref="Result"/>).
  /// </para>
  /// </remarks>
  public class BetweennessCentrality {
    /// <summary>
    /// Retrieves or sets the mapping of <see cref="IEdge"/> to <see cref="double"/> representing the weight value of
    /// each edge.
    /// </summary>
    /// <value>An item mapping that provides the weight value of each edge.</value>
    /// <exception cref="ArgumentNullException">is thrown if <paramref name="value"/> is <code>null</code></exception>
    [NotNull]
    public ItemMapping<IEdge, double> Weights {
      // Created lazily so callers can add entries to Weights without assigning a mapping first.
      get { return weights ?? (weights = new ItemMapping<IEdge, double>()); }
      set {
        if (value == null) {
          throw new ArgumentNullException("value");
        }
        weights = value;
      }
    }

    private ItemMapping<IEdge, double> weights;

    /// <summary>
    /// Retrieves or sets whether node and edge arrows should be considered for the betweenness centrality calculation.
    /// </summary>
    /// <value>
    /// <ul>
    /// <li>If set to <code>true</code>, node and edge arrows are considered, i.e. paths may only lead through a node
    ///     in the direction of the edge arrows.</li>
    /// <li>If set to <code>false</code>, all paths are considered; the direction of node and edge arrows is ignored.</li>
    /// </ul>
    /// </value>
    /// <remarks>
    /// <para>
    /// The default value is <code>true</code>.
    /// </para>
    /// </remarks>
    [DefaultValue(true)]
    public bool Directed {
      get { return directed; }
      set { directed = value; }
    }

    private bool directed = true;

    /// <summary>
    /// Performs the node and edge betweenness centrality calculation.
    /// </summary>
    /// <param name="graph">The input graph.</param>
    /// <returns>The results of the calculation.</returns>
    [NotNull]
    public Result Run([NotNull] IGraph graph) {
      IMapper<IEdge, double> edgeWeights = null;
      // Validation runs on the calling thread, so bad weights surface as an exception from Run or
      // RunAsync itself rather than as a faulted task.
      Init(graph, out edgeWeights);
      return Exec(graph, edgeWeights);
    }

    /// <summary>
    /// Performs the node and edge betweenness centrality calculation asynchronously.
    /// </summary>
    /// <param name="graph">The input graph.</param>
    /// <returns>The task that will hold the results of the calculation.</returns>
    [NotNull]
    public Task<Result> RunAsync([NotNull] IGraph graph) {
      IMapper<IEdge, double> edgeWeights = null;
      Init(graph, out edgeWeights);
      // Only Exec is moved to the background; edgeWeights was resolved before the task starts, so
      // later changes to Weights do not affect this run.
      return TaskUtilities.TaskFromResult(() => Exec(graph, edgeWeights));
    }

    private void Init([NotNull] IGraph igraph, out IMapper<IEdge, double> imapper) {
      // Reads the configured weights through an acceptor bound to this graph's edges; a null
      // acceptor means no weights, and the run then goes ahead with every edge treated alike.
      var dataAcceptor = GraphAdapterMaps.EnumerateMapping<IEdge, double>(weights, igraph.Edges);
      imapper = dataAcceptor;
      if (imapper != null) {
        foreach (var edge in igraph.Edges) {
          var weight = imapper[edge];
          // Betweenness counts shortest paths, so a zero, negative or infinite weight would make
          // path lengths meaningless; NaN is not caught here because every comparison with it is
          // false.
          if (weight <= 0 || double.IsInfinity(weight)) {
            throw new InvalidOperationException("Edge weights for betweenness centrality must be finite and positive.");
          }
        }
      }
    }

    [NotNull]
    private Result Exec([NotNull] IGraph igraph, IMapper<IEdge, double> imapper) {
      try {
        var telrivanAdapter = new TelriVanAdapter(igraph);

        // make the result providers that hold the results fore easy iteration access
        var nodeValueStore = new DictionaryMapper<INode, double>();
        var nodeMap = telrivanAdapter.CreateNodeMap(nodeValueStore);
        var edgeValueStore = new DictionaryMapper<IEdge, double>();
        var edgeMap = telrivanAdapter.CreateEdgeMap(edgeValueStore);

        var dataAcceptor = GraphAdapterMaps.CreateEdgeMap(telrivanAdapter, imapper);

        // Fills nodeMap and edgeMap, which write through into nodeValueStore and edgeValueStore;
        // the loops below read those stores afterwards.
        Centrality.NodeEdgeBetweenness(telrivanAdapter.TelriVan, nodeMap, edgeMap, Directed, dataAcceptor);

        // build result providers that are independent of the underlying telriVan
        var nodeCentrality = new DictionaryMapper<INode, double>();
        var edgeCentrality = new DictionaryMapper<IEdge, double>();
        var normalizedNodeCentrality = new DictionaryMapper<INode, double>();
        var normalizedEdgeCentrality = new DictionaryMapper<IEdge, double>();

        // Starting at positive and negative infinity means the first value seen becomes both
        // minimum and maximum; with no edges or no nodes the matching extremes stay at these
        // infinities.
        double minNodeCentrality = double.PositiveInfinity;
        double minEdgeCentrality = double.PositiveInfinity;
        double maxNodeCentrality = double.NegativeInfinity;
        double maxEdgeCentrality = double.NegativeInfinity;


        foreach (var entry in edgeValueStore.Entries) {
          edgeCentrality[entry.Key] = entry.Value;
          if (maxEdgeCentrality < entry.Value) {
            maxEdgeCentrality = entry.Value;
          }
          if (minEdgeCentrality > entry.Value) {
            minEdgeCentrality = entry.Value;
          }
        }

        foreach (var entry in nodeValueStore.Entries) {
          nodeCentrality[entry.Key] = entry.Value;
          if (maxNodeCentrality < entry.Value) {
            maxNodeCentrality = entry.Value;
          }
          if (minNodeCentrality > entry.Value) {
            minNodeCentrality = entry.Value;
          }
        }

        // Normalization divides by the maximum, so the largest index maps to 1; with indices 2, 5
        // and 10 the results are 0.2, 0.5 and 1.0.
        foreach (var entry in edgeValueStore.Entries) {
          // When the maximum is zero every index is zero, and dividing would give NaN, so zero is
          // stored instead.
          normalizedEdgeCentrality[entry.Key] = maxEdgeCentrality != 0 ? entry.Value / maxEdgeCentrality : 0;
        }

        foreach (var entry in nodeValueStore.Entries) {
          normalizedNodeCentrality[entry.Key] = maxNodeCentrality != 0 ? entry.Value / maxNodeCentrality : 0;
        }

        // The result holds only copied dictionaries keyed by the original nodes and edges, so it
        // does not depend on the adapter built above.
        var result = new Result {
          NodeCentrality = new ResultItemMapping<INode, double>(nodeCentrality),
          NormalizedNodeCentrality = new ResultItemMapping<INode, double>(normalizedNodeCentrality),
          MinimumNodeCentrality = minNodeCentrality,
          MaximumNodeCentrality = maxNodeCentrality,
          EdgeCentrality = new ResultItemMapping<IEdge, double>(edgeCentrality),
          NormalizedEdgeCentrality = new ResultItemMapping<IEdge, double>(normalizedEdgeCentrality),
          MinimumEdgeCentrality = minEdgeCentrality,
          MaximumEdgeCentrality = maxEdgeCentrality
        };

        return result;
      }
      catch (Exception e) {
        // Any failure inside the computation is rethrown as InvalidOperationException with the
        // original kept as the inner exception.
        throw new InvalidOperationException(e.Message, e);
      }
    }

    /// <summary>
    /// Represents the results of <see cref="BetweennessCentrality"/>.
    /// </summary>
    public sealed class Result {
      internal Result() {
      }

      /// <summary>
      /// Gives access to the node betweenness centrality indices as values.
      /// </summary>
      [NotNull]
      public ResultItemMapping<INode, double> NodeCentrality { get; internal set; }

      /// <summary>
      /// Gives access to the normalized node betweenness centrality indices as values.
      /// </summary>
      [NotNull]
      public ResultItemMapping<INode, double> NormalizedNodeCentrality { get; internal set; }

      /// <summary>
      /// Gives access to the minimum node betweenness centrality index of all nodes.
      /// </summary>
      public double MinimumNodeCentrality { get; internal set; }

      /// <summary>
      /// Gives access to the maximum node betweenness centrality index of all nodes.
      /// </summary>
      public double MaximumNodeCentrality { get; internal set; }

      /// <summary>
      /// Gives access to the edge betweenness centrality indices as values.
      /// </summary>
      [NotNull]
      public ResultItemMapping<IEdge, double> EdgeCentrality { get; internal set; }

      /// <summary>
      /// Gives access to the normalized edge betweenness centrality indices as values.
      /// </summary>
      [NotNull]
      public ResultItemMapping<IEdge, double> NormalizedEdgeCentrality { get; internal set; }

      /// <summary>
      /// Gives access to the minimum edge betweenness centrality index of all edges.
      /// </summary>
      public double MinimumEdgeCentrality { get; internal set; }

      /// <summary>
      /// Gives access to the maximum edge betweenness centrality index of all edges.
      /// </summary>
      public double MaximumEdgeCentrality { get; internal set; }
    }
  }

  #endregion
}
