using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Utils;

namespace zaldaNia.Analysis {
  #region Bfs
  /// <summary>
  /// Determines the layer in which a given <see cref="INode"/> lies relative to a set of core nodes.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The following algorithm is used to determine node groups:
  /// </para>
  /// <para>
  /// The first group of nodes consists of the <see cref="CoreNodes">core nodes</see>. The next group consists of all
  /// nodes adjacent to core nodes that have not been included in any previous group. All subsequent groups are
  /// constructed similarly.
  /// </para>
  /// <para>
  /// Groups are constructed until either <see cref="LayerCount"/> groups have been created, or all nodes have been
  /// assigned to groups. Nodes that have not been visited during the construction process are in no group.
  /// </para>
  /// </remarks>
  public class Bfs {
    /// <summary>
    /// Gets or sets the core nodes where hierarchical groups are determined.
    /// </summary>
    [NotNull]
    public ItemCollection<INode> CoreNodes {
      get { return coreNodeCollection ?? (coreNodeCollection = new ItemCollection<INode>()); }
      set {
        if (value == null) {
          throw new ArgumentNullException("value");
        }
        coreNodeCollection = value;
      }
    }

    private ItemCollection<INode> coreNodeCollection;

    /// <summary>
    /// Gets or sets the traversal direction used to look for adjacent nodes.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The default value is <see cref="Analysis.TraversalDirection.Both"/>.
    /// </para>
    /// </remarks>
    [DefaultValue(TraversalDirection.Both)]
    public TraversalDirection TraversalDirection {
      get { return traversalDirection; }
      set {
        // Rejects enum values outside the three named members, including values produced by
        // casting arbitrary integers.
        if (value != TraversalDirection.Both
            && value != TraversalDirection.Predecessor
            && value != TraversalDirection.Successor) {
          throw new ArgumentException("Direction must be one of Predecessor, Successor, or Both", "value");
        }
        traversalDirection = value;
      }
    }

    private TraversalDirection traversalDirection = TraversalDirection.Both;

    /// <summary>
    /// Gets or sets the number of layers to be calculated.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If <c>LayerCount = 0</c> (the default), the groups are constructed until every reachable node has been
    /// assigned to a group.
    /// </para>
    /// <para>
    /// Nodes with an index
    /// greater than or equal to the specified value have index -1.
    /// </para>
    /// </remarks>
    [DefaultValue(0)]
    public int LayerCount {
      get { return layerCount; }
      set {
        if (value < 0) {
          throw new ArgumentOutOfRangeException("value", "The number of layers must be non-negative.");
        }
        layerCount = value;
      }
    }

    private int layerCount;

    /// <summary>
    /// Performs the graph analysis.
    /// </summary>
    /// <param name="graph">The graph to run the algorithm on.</param>
    /// <returns>The analysis result.</returns>
    [NotNull]
    public Result Run([NotNull] IGraph graph) {
      IEnumerable<INode> coreNodes = null;
      Init(graph, out coreNodes);
      return Exec(graph, coreNodes);
    }

    /// <summary>
    /// Performs the graph analysis asynchronously.
    /// </summary>
    /// <param name="graph">The graph to run the algorithm on.</param>
    /// <returns>The task that will hold the analysis result.</returns>
    [NotNull]
    public Task<Result> RunAsync([NotNull] IGraph graph) {
      IEnumerable<INode> coreNodes = null;
      Init(graph, out coreNodes);
      return TaskUtilities.TaskFromResult(() => Exec(graph, coreNodes));
    }

    private void Init([NotNull] IGraph igraph, out IEnumerable<INode> icoreNodes) {
      // Core nodes are filtered through an acceptor for this graph's nodes; an empty or absent
      // collection is rejected before any work starts.
      icoreNodes = coreNodeCollection != null ? coreNodeCollection.AsEnumeration(igraph.Nodes) : null;
      if (icoreNodes == null || !icoreNodes.Any()) {
        throw new InvalidOperationException("CoreNodes must be provided.");
      }
    }

    [NotNull]
    private Result Exec([NotNull] IGraph igraph, IEnumerable<INode> icoreNodes) {
      try {
        var telriVanAdapter = new TelriVanAdapter(igraph);
        NodeList ynodeList = telriVanAdapter.CreateNodeList(icoreNodes);

        // create temporary storage for results    
        var nodeLayerIds = new DictionaryMapper<INode, int>();
        // With a positive LayerCount, the node map goes through FilteredMapper so nodes at layer
        // LayerCount or beyond are recorded as -1 in nodeLayerIds; with zero every layer index
        // is kept.
        var nodeMap = telriVanAdapter.CreateNodeMap(LayerCount > 0 ? (IMapper<INode, int>)new FilteredMapper(nodeLayerIds, layerCount) : nodeLayerIds);
        // LayerCount is passed on as the layer limit, where zero means no limit.
        var nodeListArray = zaldaNia.Algorithms.Bfs.GetLayers(telriVanAdapter.TelriVan, ynodeList, GetBfsDirection(traversalDirection), nodeMap, LayerCount);

        var layers = new List<Layer>(nodeListArray.Length);
        var nodeLayers = new DictionaryMapper<INode, Layer>();

        // build results that are independent of the used telriVan
        for (int i = 0; i < nodeListArray.Length; i++) {
          NodeList nlist = nodeListArray[i];
          IListEnumerable<INode> nodes = telriVanAdapter.CreateNodeEnumerable(nlist);
          var layer = new Layer { Index = i, Nodes = ResultItemCollection<INode>.Create(nodes) };
          layers.Add(layer);
          foreach (var node in nodes) {
            nodeLayers[node] = layer;
          }
        }

        var result = new Result();
        result.NodeLayerIds = new ResultItemMapping<INode, int>(nodeLayerIds, igraph.Nodes);
        result.Layers = ResultItemCollection<Layer>.Create(layers);
        result.NodeLayers = new ResultItemMapping<INode, Layer>(nodeLayers, igraph.Nodes);
        // Unreachable means a stored value of -1; this covers only nodes present in
        // nodeLayerIds, so a node never written to it is not listed.
        result.UnreachableNodes = ResultItemCollection<INode>.Create(nodeLayerIds.Entries.Where(kvp => kvp.Value == -1).Select(kvp => kvp.Key).ToList());
        return result;
      }
      catch (Exception e) {
        throw new InvalidOperationException(e.Message, e);
      }
    }

    private static BfsDirection GetBfsDirection(TraversalDirection traversalDirection) {
      switch (traversalDirection) {
        case TraversalDirection.Predecessor:
          return BfsDirection.NEGATIVE;
        case TraversalDirection.Successor:
          return BfsDirection.POSITIVE;
        case TraversalDirection.Both:
          return BfsDirection.BOTH;
        default:
          // Unreachable while the property setter guards the field, but kept so an unexpected
          // value still fails loudly.
          throw new ArgumentException("Unknown direction", "direction");
      }
    }


    /// <summary>
    /// Represents the results of <see cref="Bfs"/>.
    /// </summary>
    public sealed class Result {
      internal Result() {
      }

      /// <summary>
      /// Gives access to the <see cref="Bfs.Layer"/> ids of all processed nodes.
      /// </summary>
      [NotNull]
      public ResultItemMapping<INode, int> NodeLayerIds { get; internal set; }

      /// <summary>
      /// Gives access to the <see cref="Bfs.Layer"/> of all processed nodes.
      /// </summary>
      [NotNull]
      public ResultItemMapping<INode, Layer> NodeLayers { get; internal set; }

      /// <summary>
      /// Gives access to all groups.
      /// </summary>
      [NotNull]
      public ResultItemCollection<Layer> Layers { get; internal set; }

      /// <summary>
      /// Gives access to the nodes that are out of reach of any core node, i.e. nodes that do not belong to any layer.
      /// </summary>
      [NotNull]
      public ResultItemCollection<INode> UnreachableNodes { get; internal set; }
    }

    /// <summary>
    /// Passes layer indices through to the target mapper but replaces any index at or above
    /// maxLayerCount with -1; the getter returns the unfiltered index from its own dictionary.
    /// </summary>
    private class FilteredMapper : IMapper<INode, int> {
      private IMapper<INode, int> target;
      private readonly int maxLayerCount;
      private readonly IMapper<INode, int> values = new DictionaryMapper<INode, int>();

      public FilteredMapper(IMapper<INode, int> target, int maxLayerCount) {
        this.target = target;
        this.maxLayerCount = maxLayerCount;
      }

      public int this[INode node] {
        get { return values[node]; }
        set {
          values[node] = value;
          // A negative maxLayerCount disables filtering; with maxLayerCount 2, indices 0 and 1
          // pass through and 2 becomes -1.
          target[node] = maxLayerCount < 0 || value < maxLayerCount ? value : -1;
        }
      }
    }

    /// <summary>
    /// Represents nodes of a <see cref="Layer"/>.
    /// </summary>
    public sealed class Layer {
      internal Layer() {
      }

      /// <summary>
      /// Gets the index of the layer.
      /// </summary>
      /// <remarks>
      /// The index of the first layer is 0.
      /// </remarks>
      public int Index { get; internal set; }

      /// <summary>
      /// Gets all nodes in this layer.
      /// </summary>
      [NotNull]
      public ResultItemCollection<INode> Nodes { get; internal set; }
    }
  }
  #endregion
}
