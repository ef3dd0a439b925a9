/*
 * Computes a minimum-cost flow on a graph from per-edge maximum capacities and costs plus one of
 * three inputs: minimum capacities with node supplies, a single source and sink, or node supplies
 * alone. Prepare copies the configured mappings and items into a FlowSetup without validating
 * them. Compute, working on a TelriVanAdapter copy of the graph, picks the
 * NetworkFlows.MinCostFlow call by which of these are present. The flow is written through the
 * adapter into a DictionaryMapper over the input graph's edges and returned with the total cost in
 * a Result.
 */
using System;
using System.Threading.Tasks;
using Algorithms = zaldaNia.Algorithms;
using Annotations = zaldaNia.Annotations;
using Graph = zaldaNia.Graph;
using Layout = zaldaNia.Layout;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// This class can be used to calculate the minimum cost flow of a supplied graph.
  /// </summary>
  /// <remarks>
  /// This class has to be configured with maximum capacities and costs for each edge.
  /// 
  /// 1. If minimum capacities are specified, the supply of each node is used as well.
  /// 2. Otherwise, if a single Source and a single Sink node are denoted, the flow is
  /// calculated between them and no supply/demand info will be taken.
  /// 3. Otherwise, the supply of each node must be specified.
  /// 
  /// The minimum cost flow through the graph is then calculated by invoking the <see cref="Run"/>
  /// method. Optionally, the calculation could be executed asynchronously via <see cref="RunAsync"/>.
  /// </remarks>
  public class MinimumCostFlow
  {
    /// <summary>
    /// Value representing the minimum flow charged on each edge.
    /// </summary>
    [Annotations.NotNull]
    public Layout.ItemMapping<Graph.IEdge, int> MinimumCapacities
    {
      // Reading creates an empty mapping on first access and assigning null throws; Prepare reads
      // the backing field, so an untouched property reaches EnumerateMapping as null.
      get { return minimumCapacities ?? (minimumCapacities = new Layout.ItemMapping<Graph.IEdge, int>()); }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        minimumCapacities = value;
      }
    }

    /// <summary>
    /// Value representing the maximum flow charged on each edge.
    /// </summary>
    [Annotations.NotNull]
    public Layout.ItemMapping<Graph.IEdge, int> MaximumCapacities
    {
      get { return maximumCapacities ?? (maximumCapacities = new Layout.ItemMapping<Graph.IEdge, int>()); }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        maximumCapacities = value;
      }
    }

    /// <summary>
    /// Value representing the cost for each edge.
    /// This value specifies the cost of one unit of flow on this edge.
    /// </summary>
    [Annotations.NotNull]
    public Layout.ItemMapping<Graph.IEdge, int> Costs
    {
      // When no cost map results, Compute falls back to a new edge map on the copy rather than
      // failing.
      get { return costs ?? (costs = new Layout.ItemMapping<Graph.IEdge, int>()); }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        costs = value;
      }
    }

    /// <summary>
    /// Value representing the supply for each node.
    /// </summary>
    [Annotations.NotNull]
    public Layout.ItemMapping<Graph.INode, int> Supply
    {
      // Read only when a minimum capacity map exists, or when Source and Sink do not both map to
      // nodes.
      get { return supply ?? (supply = new Layout.ItemMapping<Graph.INode, int>()); }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        supply = value;
      }
    }

    [Annotations.NotNull]
    public Layout.SingleItem<Graph.INode> Source
    {
      // Source and Sink take effect only when no minimum capacity map was produced and both map to
      // nodes of the copy.
      get { return source ?? (source = new Layout.SingleItem<Graph.INode>()); }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        source = value;
      }
    }

    [Annotations.NotNull]
    public Layout.SingleItem<Graph.INode> Sink
    {
      get { return sink ?? (sink = new Layout.SingleItem<Graph.INode>()); }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        sink = value;
      }
    }


    [Annotations.NotNull]
    public Result Run([Annotations.NotNull] Graph.IGraph graph)
    {
      var setup = new FlowSetup();
      Prepare(graph, setup);
      return Compute(graph, setup);
    }

    [Annotations.NotNull]
    public Task<Result> RunAsync([Annotations.NotNull] Graph.IGraph graph)
    {
      // Prepare performs no checks, so missing configuration is only detected when Compute
      // executes.
      var asyncRun = new AsyncRun();
      asyncRun.InputGraph = graph;
      asyncRun.Setup = new FlowSetup();
      Prepare(asyncRun.InputGraph, asyncRun.Setup);
      return zaldaNia.Layout.TaskUtilities.TaskFromResult<Result>(asyncRun.Execute);
    }

    /// <summary>
    /// Unconfigured items leave null entries in the setup, and Compute uses those nulls to choose
    /// its formulation.
    /// </summary>
    private void Prepare(Graph.IGraph graph, FlowSetup setup)
    {
      setup.MaximumCapacityMapper = zaldaNia.Layout.GraphAdapterMaps.EnumerateMapping<Graph.IEdge, int>(maximumCapacities, graph.Edges);
      setup.MinimumCapacityMapper = zaldaNia.Layout.GraphAdapterMaps.EnumerateMapping<Graph.IEdge, int>(minimumCapacities, graph.Edges);
      setup.CostMapper = zaldaNia.Layout.GraphAdapterMaps.EnumerateMapping<Graph.IEdge, int>(costs, graph.Edges);
      setup.SupplyMapper = zaldaNia.Layout.GraphAdapterMaps.EnumerateMapping<Graph.INode, int>(supply, graph.Nodes);
      // A node is recorded only when the SingleItem field exists; GetItem resolves it against
      // graph.Nodes.
      setup.SourceNode = (source != null ? source.GetItem(graph.Nodes) : null);
      setup.SinkNode = (sink != null ? sink.GetItem(graph.Nodes) : null);
    }

    /// <summary>
    /// Chooses among three formulations: minimum capacities with supplies, a single source-sink
    /// pair, or supplies balanced through two added nodes.
    /// </summary>
    private static Result Compute(Graph.IGraph graph, FlowSetup setup)
    {
      try
      {
        var telrivanAdapter = new Layout.TelriVanAdapter(graph);
        var maximumCapacityMap = zaldaNia.Layout.GraphAdapterMaps.CreateEdgeMap<int>(telrivanAdapter, setup.MaximumCapacityMapper);
        // Thrown inside the try, so it reaches the caller wrapped in another
        // InvalidOperationException carrying the same message.
        if (maximumCapacityMap == null)
        {
          throw new InvalidOperationException("MaximumCapacity has to be specified.");
        }

        var costMap = zaldaNia.Layout.GraphAdapterMaps.CreateEdgeMap<int>(telrivanAdapter, setup.CostMapper) ??
                       telrivanAdapter.TelriVan.CreateEdgeMap();
        // The flow map is created over this mapper through the adapter, so the flow the algorithm
        // writes can be read back per input edge for the Result.
        var dictionaryMapper = new Graph.DictionaryMapper<Graph.IEdge, int>();
        var flowMap = telrivanAdapter.CreateEdgeMap(dictionaryMapper);
        var minimumCapacityMap = zaldaNia.Layout.GraphAdapterMaps.CreateEdgeMap<int>(telrivanAdapter, setup.MinimumCapacityMapper);
        int totalCost;
        // Minimum capacities take precedence: supplies are then used, with a new node map when
        // none are configured, and Source and Sink are ignored even if set.
        if (minimumCapacityMap != null)
        {
          var supplyMap = zaldaNia.Layout.GraphAdapterMaps.CreateNodeMap<int>(telrivanAdapter, setup.SupplyMapper) ??
                        telrivanAdapter.TelriVan.CreateNodeMap();
          totalCost = Algorithms.NetworkFlows.MinCostFlow(telrivanAdapter.TelriVan, minimumCapacityMap, maximumCapacityMap, costMap, supplyMap,
                                                          flowMap, null);
        }
        else
        {
          // Both endpoints must map to nodes of the copy; otherwise the supply-based formulation
          // below is used.
          var sourceNode = telrivanAdapter.GetCopiedNode(setup.SourceNode);
          var sinkNode = telrivanAdapter.GetCopiedNode(setup.SinkNode);
          if (sourceNode != null && sinkNode != null)
          {
            totalCost = Algorithms.NetworkFlows.MinCostFlow(telrivanAdapter.TelriVan, sourceNode, sinkNode, maximumCapacityMap, costMap,
                                                            flowMap, null);
          }
          else
          {
            // Here supplies are required; without them the insufficient-configuration error is
            // thrown.
            var nodeSupplyMap = zaldaNia.Layout.GraphAdapterMaps.CreateNodeMap<int>(telrivanAdapter, setup.SupplyMapper);
            if (nodeSupplyMap == null)
            {
              throw new InvalidOperationException(
                "Insufficient configuration. Please see the class documentation to find out about the required configuration.");
            }
            // Two added nodes turn arbitrary supplies into one balanced problem: positive-supply
            // nodes are fed from superSource and negative-supply nodes drain into superSink.
            var superSource = telrivanAdapter.TelriVan.CreateNode();
            var superSink = telrivanAdapter.TelriVan.CreateNode();
            var capacityMapper = setup.MaximumCapacityMapper;
            // The added edges below receive their capacities through SetInt on this map.
            var extendedCapacityMap = zaldaNia.Layout.GraphAdapterMaps.CreateEdgeMap<int>(telrivanAdapter, capacityMapper, 0, true);
            foreach (Algorithms.Node currentNode in telrivanAdapter.TelriVan.Nodes)
            {
              // Skips the two added nodes, which are already part of the node list being iterated.
              if (currentNode != superSource && currentNode != superSink)
              {
                // Zero-supply nodes get no extra edge; for supplies A=5, B=-3, C=-4 this adds
                // superSource to A with capacity 5, B to superSink with 3 and C to superSink with
                // 4.
                var nodeSupply = nodeSupplyMap.GetInt(currentNode);
                if (nodeSupply > 0)
                {
                  var edge = telrivanAdapter.TelriVan.CreateEdge(superSource, currentNode);
                  extendedCapacityMap.SetInt(edge, nodeSupply);
                }
                else if (nodeSupply < 0)
                {
                  var edge2 = telrivanAdapter.TelriVan.CreateEdge(currentNode, superSink);
                  extendedCapacityMap.SetInt(edge2, -nodeSupply);
                }
              }
            }
            // This is how much supply can actually reach demand; in the example it is at most 5,
            // the smaller of 5 and 3+4.
            var maximumFlow = Algorithms.NetworkFlows.CalcMaxFlow(telrivanAdapter.TelriVan, superSource, superSink, extendedCapacityMap,
                                                          Algorithms.Util.Maps.CreateHashedEdgeMap());
            var balancedSupplyMap = Algorithms.Util.Maps.CreateHashedNodeMap();
            // Setting exactly that amount as supply and demand on the added nodes gives a balanced
            // problem, so MinCostFlow moves as much as the network allows even when the given
            // supplies do not sum to zero.
            balancedSupplyMap.SetInt(superSource, maximumFlow);
            balancedSupplyMap.SetInt(superSink, -maximumFlow);
            totalCost = Algorithms.NetworkFlows.MinCostFlow(telrivanAdapter.TelriVan, extendedCapacityMap, costMap, balancedSupplyMap,
                                                            flowMap, null);
          }
        }
        // The result mapping is built from dictionaryMapper, which received the flow through
        // flowMap, and graph.Edges.
        return new Result(new ResultItemMapping<Graph.IEdge, int>(dictionaryMapper, graph.Edges), totalCost);
      }
      catch (Exception ex)
      {
        // Every failure, including the configuration errors thrown above, leaves as
        // InvalidOperationException with the original as inner exception.
        throw new InvalidOperationException(ex.Message, ex);
      }
    }

    private Layout.ItemMapping<Graph.IEdge, int> minimumCapacities;

    private Layout.ItemMapping<Graph.IEdge, int> maximumCapacities;

    private Layout.ItemMapping<Graph.IEdge, int> costs;

    private Layout.ItemMapping<Graph.INode, int> supply;

    private Layout.SingleItem<Graph.INode> source;

    private Layout.SingleItem<Graph.INode> sink;

    /// <summary>
    /// Snapshot made by Prepare; its null fields decide the formulation in Compute.
    /// </summary>
    private sealed class FlowSetup
    {
      public Graph.IMapper<Graph.IEdge, int> MaximumCapacityMapper;
      public Graph.IMapper<Graph.IEdge, int> CostMapper;
      public Graph.IMapper<Graph.IEdge, int> MinimumCapacityMapper;
      public Graph.IMapper<Graph.INode, int> SupplyMapper;
      public Graph.INode SourceNode;
      public Graph.INode SinkNode;
    }

    /// <summary>
    /// Encapsulates the results of the computation.
    /// </summary>
    public sealed class Result
    {
      private int totalCost;
      private ResultItemMapping<Graph.IEdge, int> flow;

      /// <summary>
      /// Only Compute creates results; both values are fixed here because the setters are private.
      /// </summary>
      internal Result([Annotations.NotNull] ResultItemMapping<Graph.IEdge, int> flow,
                      int totalCost)
      {
        Flow = flow;
        TotalCost = totalCost;
      }

      /// <summary>
      /// Gets the total cost of the complete flow.
      /// </summary>
      public int TotalCost
      {
        get { return totalCost; }
        private set { totalCost = value; }
      }

      [Annotations.NotNull]
      public ResultItemMapping<Graph.IEdge, int> Flow
      {
        get { return flow; }
        private set { flow = value; }
      }
    }

    /// <summary>
    /// Wraps the graph and setup so Compute can be handed to TaskUtilities.TaskFromResult as a
    /// parameterless delegate.
    /// </summary>
    private sealed class AsyncRun
    {
      public FlowSetup Setup;
      public Graph.IGraph InputGraph;

      public Result Execute()
      {
        return Compute(InputGraph, Setup);
      }
    }
  }
}
