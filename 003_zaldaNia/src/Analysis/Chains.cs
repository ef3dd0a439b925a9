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

namespace zaldaNia.Analysis
{
  /// <summary>
  /// An algorithm that finds all paths in a graph starting and ending at nodes considered
  /// as endpoints of chains.
  /// </summary>
  /// <remarks>
  /// <para>
  /// A chain is a path that starts and ends at <i>branching nodes</i>, i.e. at nodes that
  /// have a degree that is not 2, and consists only of nodes with degree 2.
  /// </para>
  /// </remarks>
  public sealed class Chains
  {
    private bool directed = true;

    /// <summary>
    /// Gets or sets whether to consider directed edges as directed or undirected.
    /// </summary>
    /// <remarks>
    /// The default value is <see langword="true"/>.
    /// </remarks>
    [DefaultValue ( true )]
    public bool Directed
    {
      get { return directed; }
      set { directed = value; }
    }
    
    /// <summary>
    /// Searches and returns all chains in the given graph.
    /// </summary>
    /// <param name="graph">
    /// The graph to find all paths that contain only nodes of degree 2 bound by nodes of degree unequal to 2.
    /// </param>
    /// <returns>
    /// All found paths in the graph.
    /// </returns>
    [NotNull]
    public Result Run ( [NotNull] IGraph graph )
    {
      return RunInternal ( graph );
    }

    /// <summary>
    /// Searches and returns all chains in the given graph as an <see cref="Task{TResult}"/>.
    /// </summary>
    /// <param name="graph">
    /// The graph to run the algorithm on.
    /// </param>
    /// <returns>
    /// An awaitable task that returns the result of the algorithm when awaited.
    /// </returns>
    [NotNull]
    public Task<Result> RunAsync ( [NotNull] IGraph graph )
    {
      // The search runs on a long-running task, so a large graph does not tie up a pool thread.
      return TaskUtilities.TaskFromResult ( () => RunInternal ( graph ) );
    }

    private Result RunInternal ( IGraph igraph )
    {
      try
      {
        // Chains are searched on the adapter's graph, then mapped back to the caller's edges for
        // each chain.
        TelriVanAdapter telriVanAdapter = new TelriVanAdapter(igraph);
        EdgeList[] chainEdgeLists = zaldaNia.Algorithms.Paths.FindAllChains(telriVanAdapter.TelriVan, directed);
        // There is one path for each chain found, so the list size is known up front.
        List<Path> paths = new List<Path>(chainEdgeLists.Length);
        foreach (EdgeList edgeList in chainEdgeLists)
        {
          var edgeEnumerable = telriVanAdapter.CreateEdgeEnumerable(edgeList);
          // Each ChainNodeEnumerable walks the edges again from the start, so the node list, the
          // first node and the last node come from three separate passes. An empty chain gives
          // null for both end nodes.
          paths.Add(new Path(
            edgeList.Count,
            ResultItemCollection<IEdge>.FromList(telriVanAdapter.CreateEdgeEnumerable(edgeList).ToList()),
            ResultItemCollection<INode>.FromEnumerable(new ChainNodeEnumerable(igraph, edgeEnumerable, directed)),
            new ChainNodeEnumerable(igraph, edgeEnumerable, directed).FirstOrDefault(),
            new ChainNodeEnumerable(igraph, edgeEnumerable, directed).LastOrDefault()));
        }

        return new Result
        {
          Chains = ResultItemCollection<Path>.FromList(paths),
        };
      }
      catch (Exception e)
      {
        // Any failure, including a chain whose start cannot be found, reaches the caller as an
        // InvalidOperationException. It keeps the original message and inner exception.
        throw new InvalidOperationException(e.Message, e);
      }
    }

    public sealed class Result
    {
      private ResultItemCollection<Path> chains;

      internal Result()
      {
      }

      [NotNull]
      public ResultItemCollection<Path> Chains
      {
        get { return this.chains; }
        internal set { this.chains = value; }
      }
    }

    /// <summary>
    /// Turns an ordered run of chain edges into the nodes visited along it, in order.
    /// </summary>
    private sealed class ChainNodeEnumerable : IEnumerable<INode>, System.Collections.IEnumerable
    {
      private readonly IGraph graph;
      private readonly IEnumerable<IEdge> edges;
      private readonly bool directed;
      public ChainNodeEnumerable(IGraph graph, IEnumerable<IEdge> edges, bool directed)
      {
        this.graph = graph;
        this.edges = edges;
        this.directed = directed;
      }
      public IEnumerator<INode> GetEnumerator()
      {
        return new ChainNodeEnumerable.ChainNodeEnumerator(graph, edges.GetEnumerator(), directed);
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }

      private sealed class ChainNodeEnumerator : IEnumerator<INode>, System.Collections.IEnumerator, IDisposable
      {
        private readonly IGraph graph;
        private readonly IEnumerator<IEdge> edges;
        private readonly bool directed;
        private INode current;
        private int state;
        public ChainNodeEnumerator(IGraph graph, IEnumerator<IEdge> edges, bool directed)
        {
          state = -1;
          this.graph = graph;
          this.edges = edges;
          this.directed = directed;
        }
        public void Dispose()
        {
          // Disposing the node enumerator also disposes the edge enumerator it wraps.
          edges.Dispose();
        }

        public bool MoveNext()
        {
          // State -1 means nothing has been returned yet. After that, state counts the nodes
          // returned minus one.
          if (state == -1)
          {
            if (!edges.MoveNext())
              return false;
            // The first call returns the start node. When direction is honoured, that is the
            // source of the first edge.
            if (directed)
              current = edges.Current.GetSourceNode();
            else if (graph.Degree(edges.Current.GetTargetNode()) == 2)
              current = edges.Current.GetSourceNode();
            else if (graph.Degree(edges.Current.GetSourceNode()) == 2)
              current = edges.Current.GetTargetNode();
            else
              throw new Exception();
          }
          else if (state == 0)
          {
            // The second call stays on the first edge and steps to its far end, so a chain of n
            // edges yields n + 1 nodes; edges a-b and b-c yield a, b, c.
            current = (INode)edges.Current.Opposite(current);
          }
          else
          {
            // From the third call on, each step moves to the next edge and crosses it from the
            // node last returned.
            if (!edges.MoveNext())
              return false;
            current = (INode)edges.Current.Opposite(current);
          }
          ++state;
          return true;
        }
        public void Reset()
        {
          edges.Reset();
        }
        public INode Current
        {
          get { return current; }
        }
        object System.Collections.IEnumerator.Current
        {
          get { return Current; }
        }
      }
    }
  }
}
