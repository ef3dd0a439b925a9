using System;
using System.ComponentModel;
using zaldaNia.Annotations;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Graph;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// An algorithm that calculates shortest path between two given nodes.
  /// </summary>
  /// <remarks>
  /// <para>
  /// This algorithm may be used to find shortest paths between nodes of a given graph. The shortest path is a path in the graph, 
  /// from a node <see cref="Source"/> to a node <see cref="Sink"/>, such that the sum of the costs given for each edge by 
  /// <see cref="Costs"/> is minimal.
  /// </para>
  /// <para>
  /// Note that the specification of costs is optional. If no costs are given, each edge is considered to have the same cost.
  /// Both <see cref="Source"/> and <see cref="Sink"/> have to specify a node of the given graph.
  /// </para>
  /// <para>
  /// In the presence of a heuristic function the property <see cref="Heuristic"/> estimates the distance of a node and its
  /// costs to a destination node. The <see cref="Result.Path"/> of <see cref="Run"/> or <see cref="RunAsync"/> will be
  /// calculated using the A*-algorithm.
  /// </para>
  /// <para>
  /// <em>This class is <b>not</b> safe for use on multiple threads.</em>
  /// </para>
  /// </remarks>
  public sealed class ShortestPath
  {
    /// <summary>
    /// Edge directions are honored unless the caller turns this off.
    /// </summary>
    private bool directed = true;

    private SingleItem<INode> source;

    private SingleItem<INode> sink;

    private ItemMapping<IEdge, double> costs;

    private Func<INode, INode, double> heuristic;

    /// <summary>
    /// Gets or sets the source node to start at.
    /// </summary>
    /// <remarks>
    /// Determines the start of the search for the shortest path.
    /// It has to specify a node of the given graph.
    /// </remarks>
    [NotNull]
    public SingleItem<INode> Source
    {
      get
      {
        return source ?? (source = new SingleItem<INode>());
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException("value");
        source = value;
      }
    }

    /// <summary>
    /// Gets or sets the sink node to stop at.
    /// </summary>
    /// <remarks>
    /// Determines the target of the search for the shortest path.
    /// It has to specify a node of the given graph.
    /// </remarks>
    [NotNull]
    public SingleItem<INode> Sink
    {
      get
      {
        return sink ?? (sink = new SingleItem<INode>());
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException("value");
        sink = value;
      }
    }

    /// <summary>
    /// Gets or sets the weight, expressed as a potentially negative number, of each edge.
    /// </summary>
    /// <remarks>
    /// The costs determine the weight of each edge. The shortest path is a path
    /// between the nodes <see cref="Source"/> and <see cref="Sink"/> such that the sum
    /// of these weights is minimal.
    /// At least for undirected graphs costs have to be non-negative.
    /// </remarks>
    [NotNull]
    public ItemMapping<IEdge, double> Costs
    {
      get
      {
        return costs ?? (costs = new ItemMapping<IEdge, double>());
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException("value");
        costs = value;
      }
    }

    /// <summary>
    /// Gets or sets a optional heuristic function.
    /// </summary>
    /// <remarks>
    /// Estimates the distance from <see cref="Source"/> over the node specified by the first argument to <see cref="Sink"/>.
    /// The implementation should aim for its result being very close to the actual minimum distance given by the cost mapping.
    /// If the value of this property is <see langword="null"/>, it is ignored.
    /// </remarks>
    [CanBeNull]
    public Func<INode, INode, double> Heuristic
    {
      get
      {
        return heuristic;
      }
      set
      {
        heuristic = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether edge directions are considered. 
    /// </summary>
    /// <remarks>
    /// The default is <see langword="true"/>, compute shortest paths in directed graphs. If this property value is <see langword="false"/>
    /// edge directions are ignored and the value of each edge is considered to be bidirectional.
    /// </remarks>
    [DefaultValue(true)]
    public bool Directed
    {
      get
      {
        return directed;
      }
      set
      {
        directed = value;
      }
    }

    /// <summary>
    /// Runs the algorithm on the given graph.
    /// </summary>
    /// <remarks>
    /// The effect of this method is that the shortest path is calculated as specified by the properties of this instance.
    /// </remarks>
    /// <exception cref="InvalidOperationException">if no source or sink node is specified or the calculation fails.</exception>
    [NotNull]
    public Result Run([NotNull] IGraph graph)
    {
      Endpoints endpoints = new Endpoints();
      Prepare(graph, endpoints);
      return Compute(graph, endpoints);
    }

    /// <summary>
    /// Runs the algorithm on the given graph asynchronously.
    /// </summary>
    /// <remarks>
    /// The effect of this method is that the shortest path is calculated as specified by the properties of this instance.
    /// </remarks>
    /// <exception cref="InvalidOperationException">if no source or sink node is specified or the calculation fails.</exception>
    [NotNull]
    public System.Threading.Tasks.Task<Result> RunAsync([NotNull] IGraph graph)
    {
      AsyncComputation computation = new AsyncComputation();
      computation.graph = graph;
      computation.algorithm = this;
      computation.endpoints = new Endpoints();
      Prepare(computation.graph, computation.endpoints);
      // Endpoints are resolved on the calling thread before the task starts, so a missing source
      // or sink throws right away instead of surfacing inside the task.
      return TaskUtilities.TaskFromResult<Result>(computation.Execute);
    }

    /// <summary>
    /// Resolves the source and sink against the graph and checks them before any graph copy is
    /// built.
    /// </summary>
    private void Prepare(IGraph graph, Endpoints endpoints)
    {
      endpoints.SourceNode = source == null ? null : source.GetItem(graph.Nodes);
      if (endpoints.SourceNode == null)
        throw new InvalidOperationException("Source has to specify a node.");
      endpoints.SinkNode = sink == null ? null : sink.GetItem(graph.Nodes);
      if (endpoints.SinkNode == null)
        throw new InvalidOperationException("Sink has to specify a node.");
      endpoints.CostMapper = GraphAdapterMaps.EnumerateMapping(costs, graph.Edges);
    }

    private Result Compute(IGraph graph, Endpoints endpoints)
    {
      try
      {
        TelriVanAdapter adapter = new TelriVanAdapter(graph);
        Node sourceNode = adapter.GetCopiedNode(endpoints.SourceNode);
        Node sinkNode = adapter.GetCopiedNode(endpoints.SinkNode);
        // A null map here means no costs were given; the branches below then choose uniform-cost
        // searches.
        IEdgeMap edgeMap = GraphAdapterMaps.CreateEdgeMap(adapter, endpoints.CostMapper);
        DictionaryMapper<INode, IEdge> dictionaryMapper = new DictionaryMapper<INode, IEdge>();
        // The search writes copied edges into this node map, and CopiedEdgeMapper turns them back
        // into original graph edges inside dictionaryMapper.
        INodeMap nodeMap = adapter.CreateNodeMap(new CopiedEdgeMapper<INode>(dictionaryMapper, adapter));
        double distance;
        if (Heuristic != null)
        {
          IDataProvider heuristicDataProvider = adapter.CreateDataProvider(new HeuristicMapper(Heuristic, endpoints.SinkNode));
          // A* always needs an edge map; without costs every edge costs 1, as in the uniform search.
          distance = ShortestPaths.AStar(adapter.TelriVan, sourceNode, sinkNode, directed, edgeMap ?? adapter.CreateEdgeMap<double>(e => 1), heuristicDataProvider, nodeMap);
        }
        else if (edgeMap == null)
        {
          INodeMap distanceNodeMap = adapter.TelriVan.CreateNodeMap();
          // Without costs the uniform search fills in distances from the source to every node, and
          // the sink's entry is read afterwards.
          ShortestPaths.Uniform(adapter.TelriVan, sourceNode, directed, distanceNodeMap, nodeMap);
          distance = distanceNodeMap.GetDouble(sinkNode);
        }
        else
          distance = ShortestPaths.SingleSourceSingleSink(adapter.TelriVan, sourceNode, sinkNode, directed, edgeMap, nodeMap);
        // An unreachable sink is reported by an infinite distance; the result then has a null Path
        // and empty predecessors.
        if (double.PositiveInfinity.Equals(distance))
        {
          Result emptyResult = new Result();
          emptyResult.Predecessors = ResultItemMapping<INode, IEdge>.Empty;
          return emptyResult;
        }
        INode start = endpoints.SourceNode;
        INode end = endpoints.SinkNode;
        // Both the edge list and the node list are rebuilt by following predecessor edges back
        // from the sink.
        Path path = new Path(distance, ResultItemCollection<IEdge>.FromList(Path.CollectEdges(end, dictionaryMapper)), ResultItemCollection<INode>.FromList(Path.CollectNodes(end, dictionaryMapper)), start, end);
        Result result = new Result();
        result.Path = path;
        // Keyed by every graph node, so nodes not reached by the search are still listed.
        result.Predecessors = new ResultItemMapping<INode, IEdge>(dictionaryMapper, graph.Nodes);
        return result;
      }
      catch (Exception ex)
      {
        // Wraps every failure, including those from the search, in InvalidOperationException as
        // the Run documentation promises.
        throw new InvalidOperationException(ex.Message, ex);
      }
    }

    /// <summary>
    /// Structure that contains the result of the shortest path calculation.
    /// </summary>
    public sealed class Result
    {
      private Path path;

      private ResultItemMapping<INode, IEdge> predecessors;

      internal Result()
      {
      }

      /// <summary>
      /// Gets the overall shortest path between the source and the sink node, or <see langword="null"/> if the sink 
      /// node can not be reached from the source node.
      /// </summary>
      [CanBeNull]
      public Path Path
      {
        get
        {
          return path;
        }
        internal set
        {
          path = value;
        }
      }

      /// <summary>
      /// Gets the same collection as that of <see cref="Path.Nodes"/> or an empty enumerable if this result does not provide a path.
      /// </summary>
      [NotNull]
      public ResultItemCollection<INode> Nodes
      {
        get
        {
          if (this.Path == null)
            return ResultItemCollection<INode>.Empty;
          return this.Path.Nodes;
        }
      }

      /// <summary>
      /// Gets the same collection as that of <see cref="Path.Edges"/> or an empty enumerable if this result does not provide a path.
      /// </summary>
      [NotNull]
      public ResultItemCollection<IEdge> Edges
      {
        get
        {
          if (this.Path == null)
            return ResultItemCollection<IEdge>.Empty;
          return this.Path.Edges;
        }
      }

      /// <summary>
      /// Gets the same distance as that of <see cref="Path.Distance"/> or +Infinity if this result does not provide a path.
      /// </summary>
      public double Distance
      {
        get
        {
          if (this.Path == null)
            return double.PositiveInfinity;
          return this.Path.Distance;
        }
      }

      /// <summary>
      /// Gets, for every node in the input graph, the incoming edge that leads to this node on the shortest path from the source to the sink node. 
      /// </summary>
      /// <remarks>
      /// If no shortest path was found, the predecessor for each node is <see langword="null"/>.
      /// </remarks>
      [NotNull]
      public ResultItemMapping<INode, IEdge> Predecessors
      {
        get
        {
          return predecessors;
        }
        internal set
        {
          predecessors = value;
        }
      }
    }

    private sealed class Endpoints
    {
      public INode SourceNode;

      public INode SinkNode;

      public IMapper<IEdge, double> CostMapper;
    }

    /// <summary>
    /// Fixes the second argument of the heuristic to the sink so the search sees a per-node
    /// estimate; writes are ignored.
    /// </summary>
    private class HeuristicMapper : IMapper<INode, double>
    {
      private readonly Func<INode, INode, double> heuristic;

      private readonly INode target;

      public HeuristicMapper(Func<INode, INode, double> heuristic, INode target)
      {
        this.heuristic = heuristic;
        this.target = target;
      }

      public double this[INode node]
      {
        get
        {
          return heuristic(node, target);
        }
        set
        {
        }
      }
    }

    /// <summary>
    /// Converts between original graph edges and the adapter's copied edges in both directions, so
    /// the search can store copied edges while the mapper keeps originals.
    /// </summary>
    internal class CopiedEdgeMapper<T> : IMapper<T, Edge>
    {
      private readonly IMapper<T, IEdge> mapper;

      private readonly TelriVanAdapter adapter;

      public CopiedEdgeMapper(IMapper<T, IEdge> mapper, TelriVanAdapter adapter)
      {
        this.mapper = mapper;
        this.adapter = adapter;
      }

      public Edge this[T key]
      {
        get
        {
          return adapter.GetCopiedEdge(mapper[key]);
        }
        set
        {
          mapper[key] = adapter.GetOriginalEdge(value);
        }
      }
    }

    /// <summary>
    /// Holds the prepared inputs so Compute can run later on the background task.
    /// </summary>
    private sealed class AsyncComputation
    {
      public Endpoints endpoints;
      public ShortestPath algorithm;
      public IGraph graph;

      public Result Execute()
      {
        return algorithm.Compute(graph, endpoints);
      }
    }
  }
}
