using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// An algorithm that calculates the shortest path from the specified <see cref="Source"/> to all nodes
  /// defined by the <see cref="Sinks"/> property.
  /// </summary>
  public sealed class SingleSourceShortestPaths
  {
    private ItemMapping<IEdge, double> costs;
    private SingleItem<INode> source;
    private ItemCollection<INode> sinks;

    /// <summary>
    /// Gets/Sets the source node definition.
    /// </summary>
    [NotNull]
    public SingleItem<INode> Source
    {
      get { return source ?? (source = new SingleItem<INode>()); }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        source = value;
      }
    }

    /// <summary>
    /// Gets/Sets the sink nodes definition.
    /// </summary>
    /// <remarks>
    /// This is the set of nodes for which
    /// a shortest path is computed. There is one shortest path for each <b>sink</b> in this
    /// collection.
    /// </remarks>
    [NotNull]
    public ItemCollection<INode> Sinks
    {
      get { return sinks ?? (sinks = new ItemCollection<INode>()); }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }

        sinks = value;
      }
    }

    /// <summary>
    /// Gets/Sets the cost mapping.
    /// </summary>
    [NotNull]
    public ItemMapping<IEdge, double> Costs
    {
      get { return costs ?? (costs = new ItemMapping<IEdge, double>()); }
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
    /// Determines whether the graph is considered to be directed.
    /// </summary>
    /// <remarks>
    /// The default is <c>true</c>.
    /// </remarks>
    [DefaultValue(true)]
    public bool Directed { get; set; } = true;

    /// <summary>
    /// Runs the shortest path algorithm on the specified graph.
    /// </summary>
    /// <returns>A <see cref="Result"/> instance which provides the result of the calculation.</returns>
    /// <exception cref="InvalidOperationException">
    /// One or more required property (probably Costs, Source, or Sink)
    /// are not set up or the specified graph was not properly defined.
    /// </exception>
    [NotNull]
    public Result Run([NotNull] IGraph graph)
    {
      RunData data = new RunData();
      Prepare(graph, data);
      return Compute(graph, data);
    }

        /// <summary>
        /// Runs the shortest path algorithm on the specified graph.
        /// </summary>
        /// <returns>
        /// Returns a task object which will produce a <see cref="T:zaldaNia.Analysis.SingleSourceShortestPaths.Result" /> instance containing the 
        /// result of the calculation when its result is requested.
        /// </returns>
        /// <exception cref="T:System.InvalidOperationException">
        /// One or more required properties (probably Costs, Source, or Sink)
        /// are not set up or the specified graph was not properly defined.
        /// </exception>
        [NotNull]
    public Task<Result> RunAsync([NotNull] IGraph graph)
    {
      AsyncRunner runner = new AsyncRunner();
      runner.graph = graph;
      runner.algorithm = this;
      runner.data = new RunData();
      // Prepare runs synchronously on purpose. Configuration errors surface as exceptions from
      // RunAsync itself, before any task exists.
      Prepare(runner.graph, runner.data);
      return TaskUtilities.TaskFromResult<Result>(new Func<Result>(runner.Compute));
    }

    private void Prepare(IGraph graph, RunData data)
    {
      // Source is read through its field, so an instance the getter created lazily counts as
      // unset; if the definition resolves to no node of this graph, Run and RunAsync both throw
      // here.
      data.sourceNode = source != null ? source.GetItem(graph.Nodes) : null;
      if (data.sourceNode == null)
      {
        throw new InvalidOperationException("SourceNode has to be specified.");
      }

      // Sinks must be set and non-empty. Only sinks that resolve to nodes of this graph end up in
      // the list that Compute walks.
      if (sinks == null || !sinks.HasItems())
      {
        throw new InvalidOperationException("SinkNodes have to be specified.");
      }
      data.sinkNodes = Enumerable.ToList<INode>(sinks.AsEnumeration(graph.Nodes));
      // The costs are resolved before Compute runs. Even RunAsync does this on the caller's
      // thread, so a bad setup throws straight away and not inside the task.
      data.costs = GraphAdapterMaps.EnumerateMapping<IEdge, double>(costs, graph.Edges);
    }

    private Result Compute(IGraph graph, RunData data)
    {
      try
      {
        TelriVanAdapter adapter = new TelriVanAdapter(graph);
        Node copiedNode = adapter.GetCopiedNode(data.sourceNode);
        IEdgeMap costMap = GraphAdapterMaps.CreateEdgeMap<double>(adapter, data.costs);

        DictionaryMapper<INode, double> distancesMap = new DictionaryMapper<INode, double>();
        INodeMap distances = adapter.CreateNodeMap<double>(distancesMap);
        DictionaryMapper<INode, IEdge> predecessorsMap = new DictionaryMapper<INode, IEdge>();
        // The predecessor node map writes through to predecessorsMap, so after the run the
        // predecessor edges are keyed by the original INode.
        INodeMap predecessors = adapter.CreateNodeMap<Edge>(new ShortestPath.CopiedEdgeMapper<INode>(predecessorsMap, adapter));

        // A false result here is reported as a negative-cost cycle. Negative costs on an
        // undirected graph also land here, because ComputeDistancesAndPredecessors returns false
        // for them without running any search.
        if (!ComputeDistancesAndPredecessors(adapter, copiedNode, Directed, costMap, distances, predecessors))
        {
          throw new InvalidOperationException("Graph contains a negative-costs cycle");
        }

        ResultItemMapping<INode, IEdge> predecessorsResult = new ResultItemMapping<INode, IEdge>(predecessorsMap);
        INode key = adapter.GetOriginalNode(copiedNode);
        DictionaryMapper<INode, Path> pathMap = new DictionaryMapper<INode, Path>();
        var pathList = new List<Path>();
        foreach (INode node in data.sinkNodes)
        {
          ResultItemCollection<IEdge> edges = ResultItemCollection<IEdge>.FromList(Path.CollectEdges(node, predecessorsMap));
          // A sink with no predecessor chain gets no Path. This covers an unreachable sink and
          // also the source itself, so GetPathTo returns null for both.
          if (edges.Count <= 0)
          {
            continue;
          }
          // The distance comes from the distance map the algorithm filled. The start node of the
          // path is the original node of the copied source, not the source definition.
          Path path = new Path(distancesMap[node], edges, ResultItemCollection<INode>.FromList(Path.CollectNodes(node, predecessorsMap)), key, node);
          pathMap[node] = path;
          pathList.Add(path);
        }

        return new Result
        {
          Predecessors = predecessorsResult,
          Distances = new ResultItemMapping<INode, double>(distancesMap),
          Paths = ResultItemCollection<Path>.FromList(pathList),
          PathMap = pathMap
        };
      }
      catch (Exception exception)
      {
        throw new InvalidOperationException(exception.Message, exception);
      }
    }

    /// <summary>
    /// The algorithm is picked by cost. With no cost map, every edge counts equally. With all costs
    /// at zero or above, Dijkstra runs. Otherwise Bellman-Ford runs, and only for a directed graph.
    /// Returns false when negative costs cannot be handled or a negative cycle is found.
    /// </summary>
    internal static bool ComputeDistancesAndPredecessors(TelriVanAdapter adapter, [NotNull] Node startNode, bool directed, [CanBeNull] IEdgeMap costs, [NotNull] INodeMap distances, [NotNull] INodeMap predecessors)
    {
      if (costs == null)
      {
        ShortestPaths.Uniform(adapter.TelriVan, startNode, directed, distances, predecessors);
        return true;
      }
      bool allCostsNonNegative = true;
      using (IEnumerator<Edge> enumerator = adapter.TelriVan.Edges.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          // A single negative edge is enough to rule out Dijkstra. The scan stops at the first
          // one.
          if (costs.GetDouble(enumerator.Current) >= 0.0)
            continue;
          allCostsNonNegative = false;
          break;
        }
      }
      if (allCostsNonNegative)
      {
        ShortestPaths.Dijkstra(adapter.TelriVan, startNode, directed, costs, distances, predecessors);
        return true;
      }
      // In an undirected graph, a negative edge used in both directions already forms a negative
      // cycle, so no search is tried.
      if (!directed)
        return false;
      return ShortestPaths.BellmanFord(adapter.TelriVan, startNode, directed, costs, distances, predecessors);
    }

    private sealed class RunData
    {
      public INode sourceNode;
      public List<INode> sinkNodes;
      public IMapper<IEdge, double> costs;
    }

    private sealed class AsyncRunner
    {
      public RunData data;
      public SingleSourceShortestPaths algorithm;
      public IGraph graph;

      public Result Compute()
      {
        return algorithm.Compute(graph, data);
      }
    }

    /// <summary>
    /// The single source shortest path algorithm result.
    /// </summary>
    /// <remarks>
    /// The returned object contains shortest path information that is queried with the
    /// <see cref="ResultItemMapping{ItemType,ResultType}.this"/> accessors of the corresponding
    /// mappings or via <see cref="GetPathTo(INode)"/>.
    /// </remarks>
    public sealed class Result
    {
      /// <summary>
      /// Gets the predecessors information for the last paths that were calculated.
      /// </summary>
      /// <remarks>
      /// The returned <see cref="ResultItemMapping{ItemType,ResultType}"/> allows to query the predecessor information for all nodes of the graph
      /// that was passed to the algorithm.
      /// </remarks>
      [NotNull]
      public ResultItemMapping<INode, IEdge> Predecessors { get; internal set; }

      /// <summary>
      /// Gets the distances for the last path that was calculated.
      /// </summary>
      /// <remarks>
      /// The returned <see cref="ResultItemMapping{ItemType,ResultType}"/> allows to query the distance information for all nodes of the graph
      /// that was passed to the algorithm.
      /// </remarks>
      [NotNull]
      public ResultItemMapping<INode, double> Distances { get; internal set; }

      /// <summary>
      /// Gets the paths that were calculated.
      /// </summary>
      /// <remarks>
      /// The returned <see cref="ResultItemCollection{ItemType}"/> allows to query all calculated <see cref="Path"/> instances.
      /// </remarks>
      [NotNull]
      public ResultItemCollection<Path> Paths { get; internal set; }

      internal DictionaryMapper<INode, Path> PathMap { get; set; }

      internal Result() { }

      /// <summary>
      /// Gets the path that was calculated from the <b>source</b>
      /// to the specified sink node.
      /// </summary>
      /// <param name="sink">The end node of the path.</param>
      /// <returns>
      /// The path to the sink, or <c>null</c> if there is none.
      /// </returns>
      [CanBeNull]
      public Path GetPathTo([NotNull] INode sink)
      {
        // The lookup is expected to give null when the sink has no stored path, which is the null
        // case the documentation promises.
        return PathMap[sink];
      }
    }
  }
}
