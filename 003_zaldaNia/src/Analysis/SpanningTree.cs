using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// Encapsulates the minimum and maximum spanning tree algorithms.
  /// </summary>
  public class SpanningTree
  {
    private ItemMapping<IEdge, double> costs;

    /// <summary>
    /// Gets/Sets the edge cost mapping.
    /// </summary>
    /// <remarks>
    /// If no cost mapping is provided all edges are considered to have equal costs.
    /// </remarks>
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
    /// Runs the spanning tree algorithm on the specified graph.
    /// </summary>
    [NotNull]
    public Result Run([NotNull] IGraph graph)
    {
      RunData data = new RunData();
      Prepare(graph, data);
      return Compute(graph, data);
    }

    /// <summary>
    /// Runs the spanning tree algorithm on the specified graph.
    /// </summary>
    /// <returns>
    /// Returns a task object which will produce a <see cref="SpanningTree.Result"/> instance containing the 
    /// result of the calculation when its result is requested.
    /// </returns>
    [NotNull]
    public Task<Result> RunAsync([NotNull] IGraph graph)
    {
      AsyncRunner runner = new AsyncRunner();
      runner.graph = graph;
      runner.algorithm = this;
      runner.data = new RunData();
      Prepare(runner.graph, runner.data);
      return TaskUtilities.TaskFromResult<Result>(new Func<Result>(runner.Compute));
    }

    private void Prepare(IGraph graph, RunData data)
    {
      // Costs are resolved here and may come back null. Compute and HasUniformCosts treat null as
      // every edge costing the same.
      data.costs = GraphAdapterMaps.EnumerateMapping<IEdge, double>(costs, graph.Edges);
    }

    private Result Compute(IGraph graph, RunData data)
    {
      try
      {
        TelriVanAdapter telrivanAdapter = new TelriVanAdapter(graph);
        // When all edges cost the same, any spanning tree is minimal, so the unweighted algorithm
        // is used and no weight map is built.
        if (this.HasUniformCosts(graph, data.costs))
        {
          EdgeList list = SpanningTrees.Uniform(telrivanAdapter.TelriVan);
          // With uniform costs the total is the tree edge count times the shared cost. For
          // example, 4 tree edges at cost 2.5 give 10. With no cost map or no edges, each edge
          // counts as 1.
          double uniformCost = ((data.costs == null) || (graph.Edges.Count <= 0)) ? 1.0 : data.costs[graph.Edges[0]];
          return new Result { Edges = ResultItemCollection<IEdge>.FromListEnumerable(telrivanAdapter.CreateEdgeEnumerable(list)), TotalCost = list.Count * uniformCost };
        }
        IEdgeMap weights = GraphAdapterMaps.CreateEdgeMap<double>(telrivanAdapter, data.costs);
        EdgeList minimum = SpanningTrees.Minimum(telrivanAdapter.TelriVan, weights);
        // The total is summed from the weight map over the edges the minimum tree actually chose.
        double totalCost = 0;
        using (IEnumerator<Edge> enumerator = minimum.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            totalCost += weights.GetDouble(enumerator.Current);
          }
        }
        return new Result
        {
          Edges = ResultItemCollection<IEdge>.FromListEnumerable(telrivanAdapter.CreateEdgeEnumerable(minimum)),
          TotalCost = totalCost
        };
      }
      catch (Exception exception)
      {
        throw new InvalidOperationException(exception.Message, exception);
      }
    }

    private bool HasUniformCosts([NotNull] IGraph graph, IMapper<IEdge, double> edgeCosts)
    {
      // With no cost map, or fewer than two edges, the costs count as uniform, because there is
      // nothing to compare.
      if ((edgeCosts != null) && (graph.Edges.Count >= 2))
      {
        double value = edgeCosts[graph.Edges[0]];
        foreach (IEdge edge in graph.Edges)
        {
          // Costs are compared exactly. Two values that differ only by rounding still send the
          // graph to the weighted algorithm.
          if (edgeCosts[edge] != value)
          {
            return false;
          }
        }
      }
      return true;
    }

    private sealed class RunData
    {
      public IMapper<IEdge, double> costs;
    }

    private sealed class AsyncRunner
    {
      public RunData data;
      public SpanningTree algorithm;
      public IGraph graph;

      public Result Compute()
      {
        return algorithm.Compute(graph, data);
      }
    }

    /// <summary>
    /// Encapsulates the result of a spanning tree algorithm computation.
    /// </summary>
    public sealed class Result
    {
      private ResultItemCollection<IEdge> edges;

      private double totalCost;

      /// <summary>
      /// Gets the total cost of the spanning tree.
      /// </summary>
      /// <remarks>
      /// This is the sum of costs for all edges that were used in the tree.
      /// </remarks>
      public double TotalCost
      {
        get { return totalCost; }
        internal set { totalCost = value; }
      }

      /// <summary>
      /// Gets the spanning tree edges.
      /// </summary>
      [NotNull]
      public ResultItemCollection<IEdge> Edges
      {
        get { return edges; }
        internal set { edges = value; }
      }

      internal Result() { }
    }
  }
}
