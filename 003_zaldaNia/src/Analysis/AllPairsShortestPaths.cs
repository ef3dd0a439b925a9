using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using zaldaNia.Annotations;
using zaldaNia.Algorithms;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// An algorithm that calculates the shortest path from every node in <see cref="Sources"/> to every node in <see cref="Sinks"/>.
  /// </summary>
  public sealed class AllPairsShortestPaths
  {
    private ItemCollection<INode> sources;

    private ItemCollection<INode> sinks;

    private ItemMapping<IEdge, double> costs;

    /// <summary>
    /// Gets/Sets the source nodes definition.
    /// </summary>
    [NotNull]
    public ItemCollection<INode> Sources
    {
      get
      {
        return this.sources ?? (this.sources = new ItemCollection<INode>());
      }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        this.sources = value;
      }
    }

    /// <summary>
    /// Gets/Sets the sink nodes definition.
    /// </summary>
    [NotNull]
    public ItemCollection<INode> Sinks
    {
      get
      {
        return this.sinks ?? (this.sinks = new ItemCollection<INode>());
      }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        this.sinks = value;
      }
    }

    /// <summary>
    /// Gets/Sets the cost mapping.
    /// </summary>	
    [NotNull]
    public ItemMapping<IEdge, double> Costs
    {
      get
      {
        return this.costs ?? (this.costs = new ItemMapping<IEdge, double>());
      }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        this.costs = value;
      }
    }

    /// <summary>
    /// Determines whether the graph is directed.
    /// </summary>
    /// <remarks>
    /// The default is <c>true</c>.
    /// </remarks>
    [DefaultValue(true)]
    public bool Directed { get; set; } = true;

    /// <summary>
    /// Runs the shortest path algorithm on the specified graph.
    /// </summary>
    /// <returns>An <see cref="Result"/> instance which provides the result of the calculation.</returns>
    /// <exception cref="InvalidOperationException">
    /// One or more required property (probably Costs, Sources, or Sinks)
    /// are not set up or the specified graph was not properly defined.
    /// </exception>
    [NotNull]
    public Result Run([NotNull] IGraph graph)
    {
      RunData data = new RunData();
      this.Prepare(graph, data);
      return this.Compute(graph, data);
    }

    /// <summary>
    /// Runs the shortest path algorithm on the specified graph.
    /// </summary>
    /// <returns>Returns a task object that will produce a <see cref="Result"/> instance when its result is requested.</returns>
    /// <exception cref="InvalidOperationException">
    /// One or more required property (probably Costs, Sources, or Sinks)
    /// are not set up or the specified graph was not properly defined.
    /// </exception>
    [NotNull]
    public Task<Result> RunAsync([NotNull] IGraph graph)
    {
      AsyncRunner runner = new AsyncRunner();
      runner.graph = graph;
      runner.algorithm = this;
      runner.data = new RunData();
      this.Prepare(runner.graph, runner.data);
      // As in the single-source analysis, Prepare runs before the task starts, so a setup error is
      // thrown to the caller directly.
      return TaskUtilities.TaskFromResult<Result>(new Func<Result>(runner.Compute));
    }

    private void Prepare(IGraph graph, RunData data)
    {
      // Sources are checked before sinks, so when both are missing the reported error is about
      // Sources.
      if (this.sources != null && this.sources.HasItems())
      {
        if (this.sinks == null || !this.sinks.HasItems())
        {
          throw new InvalidOperationException("Sinks have to be specified.");
        }
      }
      else
      {
        throw new InvalidOperationException("Sources have to be specified.");
      }
      // Costs are resolved once and shared by every per-source run. The node lists keep only
      // definitions that resolve to nodes of this graph.
      data.costs = GraphAdapterMaps.EnumerateMapping<IEdge, double>(this.costs, graph.Edges);
      data.sourceNodes = Enumerable.ToList<INode>(this.sources.AsEnumeration(graph.Nodes));
      data.sinkNodes = Enumerable.ToList<INode>(this.sinks.AsEnumeration(graph.Nodes));
    }

    private Result Compute(IGraph graph, RunData data)
    {
      List<INode> sourceNodes = data.sourceNodes;
      List<INode> sinkNodes = data.sinkNodes;
      try
      {
        TelriVanAdapter telrivanAdapter = new TelriVanAdapter(graph);
        // The jalsaTro cost map is built once and reused for every source, so each source run sees
        // the same weights.
        IEdgeMap costMap = GraphAdapterMaps.CreateEdgeMap<double>(telrivanAdapter, data.costs);
        DictionaryMapper<INode, ResultItemMapping<INode, IEdge>> predecessorsBySource = new DictionaryMapper<INode, ResultItemMapping<INode, IEdge>>();
        DictionaryMapper<INode, DictionaryMapper<INode, Path>> pathsBySource = new DictionaryMapper<INode, DictionaryMapper<INode, Path>>();
        List<Path> allPaths = new List<Path>();
        using (List<INode>.Enumerator enumerator = sourceNodes.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            INode source = enumerator.Current;
            // Each source gets fresh distance and predecessor maps. Reusing them would leave
            // entries from the previous source's search in place.
            DictionaryMapper<INode, Path> pathsToSinks = new DictionaryMapper<INode, Path>();
            DictionaryMapper<INode, double> distancesMap = new DictionaryMapper<INode, double>();
            INodeMap distances = telrivanAdapter.CreateNodeMap<double>(distancesMap);
            DictionaryMapper<INode, IEdge> predecessorsMap = new DictionaryMapper<INode, IEdge>();
            INodeMap predecessors = telrivanAdapter.CreateNodeMap<Edge>(new ShortestPath.CopiedEdgeMapper<INode>(predecessorsMap, telrivanAdapter));
            Node node = telrivanAdapter.GetCopiedNode(source);
            // Each source runs a full single-source search with the same algorithm choice. Any
            // negative cycle aborts the whole computation, not just that source.
            if (!SingleSourceShortestPaths.ComputeDistancesAndPredecessors(telrivanAdapter, node, this.Directed, costMap, distances, predecessors))
            {
              throw new InvalidOperationException("Graph contains a negative-costs cycle");
            }
            // Unlike the single-source result, this predecessor mapping is built together with the
            // graph's node collection.
            ResultItemMapping<INode, IEdge> predecessorsResult = new ResultItemMapping<INode, IEdge>(predecessorsMap, graph.Nodes);
            foreach (INode sink in sinkNodes)
            {
              ResultItemCollection<IEdge> resultItemCollection = ResultItemCollection<IEdge>.FromList(Path.CollectEdges(sink, predecessorsMap));
              // Pairs with no path, including a sink that is the source itself, are left out of
              // pathsToSinks, so later lookups for them give null.
              if (0 < resultItemCollection.Count)
              {
                Path path = new Path(distancesMap[sink], resultItemCollection, ResultItemCollection<INode>.FromList(Path.CollectNodes(sink, predecessorsMap)), source, sink);
                pathsToSinks[sink] = path;
                allPaths.Add(path);
              }
            }
            // Every source gets an entry, even when none of its sinks is reachable. Only the inner
            // sink lookup can then be missing.
            pathsBySource[source] = pathsToSinks;
            predecessorsBySource[source] = predecessorsResult;
          }
        }
        return new Result
        {
          PathMap = pathsBySource,
          PredecessorsMap = predecessorsBySource,
          Paths = ResultItemCollection<Path>.FromList(allPaths)
        };
      }
      catch (Exception exception)
      {
        throw new InvalidOperationException(exception.Message, exception);
      }
    }

    private sealed class RunData
    {
      public IMapper<IEdge, double> costs;
      public List<INode> sourceNodes;
      public List<INode> sinkNodes;
    }

    private sealed class AsyncRunner
    {
      public RunData data;
      public AllPairsShortestPaths algorithm;
      public IGraph graph;

      public Result Compute()
      {
        return algorithm.Compute(graph, data);
      }
    }

    /// <summary>
    /// The result that resulted from the calculation of the <see cref="Run"/> method.
    /// </summary>
    /// <remarks>
    /// The results are available via the <see cref="ResultItemCollection{ItemType}"/>, <see cref="ResultItemMapping{ItemType,ResultType}"/>,
    /// and the <see cref="GetPathBetween(INode,INode)"/> method.
    /// </remarks>
    public sealed class Result
    {
      /// <summary>
      /// Returns a collection of <see cref="Path"/> instances that allow to query the shortest path from a specific
      /// source to a specific sink of the graph (-part) that was passed to the algorithm
      /// </summary>
      [NotNull]
      public ResultItemCollection<Path> Paths { get; internal set; }

      internal DictionaryMapper<INode, DictionaryMapper<INode, Path>> PathMap { get; set; }

      internal Result() { }

      internal DictionaryMapper<INode, ResultItemMapping<INode, IEdge>> PredecessorsMap { get; set; }

      /// <summary>
      /// Returns the shortest path between the <paramref name="source"/> and the <paramref name="sink"/> that were passed
      /// to the algorithm.
      /// </summary>
      /// <param name="source">The source node of the desired path.</param>
      /// <param name="sink">The sink node of the desired path.</param>
      /// <remarks>
      /// If there is no path between the specified
      /// nodes or if either node is not part of the graph (-part) that was specified the result is <c>null</c>.
      /// </remarks>
      [CanBeNull]
      public Path GetPathBetween([NotNull] INode source, [NotNull] INode sink)
      {
        // A source that was not in Sources has no inner map, so the method returns null instead of
        // throwing.
        DictionaryMapper<INode, Path> dictionaryMapper = PathMap[source];
        if (dictionaryMapper == null)
        {
          return null;
        }
        return dictionaryMapper[sink];
      }

      [CanBeNull]
      public ResultItemMapping<INode, IEdge> GetPredecessorsForSource([NotNull] INode source)
      {
        return PredecessorsMap[source];
      }

      public double GetDistanceBetween([NotNull] INode source, [NotNull] INode sink)
      {
        // A node's distance to itself is 0 even though no Path is stored for it. This check must
        // come before the lookup, which would otherwise give infinity.
        if (source == sink)
        {
          return 0.0;
        }
        DictionaryMapper<INode, Path> dictionaryMapper = PathMap[source];
        if (dictionaryMapper == null || dictionaryMapper[sink] == null)
        {
          // An unreachable pair, or a node that was never processed, reports positive infinity
          // rather than null.
          return double.PositiveInfinity;
        }
        return dictionaryMapper[sink].Distance;
      }
    }
  }
}
