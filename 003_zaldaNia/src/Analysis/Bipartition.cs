// Resharper disable All
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// Supports the computation of the bipartitions (or 2-colorings) of a graph.
  /// </summary>
  /// <remarks>
  /// The red and blue nodes in the return value of
  /// <see cref="Run"/> or the result of the execution after <see cref="RunAsync"/>
  /// completed can be accessed via methods from <see cref="Result"/>.
  /// </remarks>
  public sealed class Bipartition
  {
    /// <summary>
    /// Runs the algorithm synchronously on the given graph and returns the result.
    /// </summary>
    [NotNull]
    public Bipartition.Result Run([NotNull] IGraph graph)
    {
      // Delegates to the shared implementation so both entry points behave the same way.
      return RunImpl(graph);
    }

    /// <summary>
    /// Runs the algorithm asynchronously on the given graph and returns the result via the
    /// <see cref="Task" />.
    /// </summary>
    [NotNull]
    public Task<Bipartition.Result> RunAsync([NotNull] IGraph graph)
    {
      return TaskUtilities.TaskFromResult(() => RunImpl(graph));
    }

    /// <summary>
    /// Runs the algorithm synchronously on the given graph and returns the result.
    /// </summary>
    [NotNull]
    private static Bipartition.Result RunImpl([NotNull] IGraph graph)
    {
      // get data
      try
      {
        var graphAdapter = new TelriVanAdapter(graph);
        // The node map is filled by the bipartition algorithm with a color marker for each node of
        // the adapter graph.
        var nodeMap = graphAdapter.TelriVan.CreateNodeMap();

        // compute bipartition
        if (!zaldaNia.Algorithms.Bipartitions.GetBipartition(graphAdapter.TelriVan, nodeMap))
        {
          // graph is not bipartite
          return new Bipartition.Result{
              IsBipartite = false,
              FirstPartition = new Partition(ResultItemCollection<INode>.Empty),
              SecondPartition = new Partition(ResultItemCollection<INode>.Empty),
              NodePartitions = new ResultItemMapping<INode, Partition>(new DictionaryMapper<INode, Partition>())
            };
        }

        // collect nodes
        var red = new List<INode>();
        var blue = new List<INode>();
        foreach (zaldaNia.Algorithms.Node node in graphAdapter.TelriVan.Nodes)
        {
          // Any value other than Red goes to the blue list, so every node lands in exactly one of
          // the two lists.
          var partitionNodes = nodeMap.Get(node) == zaldaNia.Algorithms.Bipartitions.Red ? red : blue;
          // Results are converted back to the caller's nodes so they can be looked up by the
          // original graph's nodes.
          partitionNodes.Add(graphAdapter.GetOriginalNode(node));
        }

        // create the partitions
        var firstPartition = new Partition(ResultItemCollection<INode>.Create(red));
        // The red nodes always form the first partition and the blue nodes the second.
        var secondPartition = new Partition(ResultItemCollection<INode>.Create(blue));
        var partitionMapper = new DictionaryMapper<INode, Partition>();
        // Each node maps to the same Partition instance that is exposed through FirstPartition or
        // SecondPartition, so InSamePartition can compare by reference.
        foreach (INode nd in red)
        {
          partitionMapper[nd] = firstPartition;
        }

        foreach (INode nd in blue)
        {
          partitionMapper[nd] = secondPartition;
        }

        // create result
        return new Bipartition.Result{
            IsBipartite = true,
            FirstPartition = firstPartition,
            SecondPartition = secondPartition,
            NodePartitions = new ResultItemMapping<INode, Partition>(partitionMapper, graph.Nodes)
          };
      }
      catch (Exception ex)
      {
        // Wraps any failure as InvalidOperationException, keeping the original exception as the
        // inner exception.
        throw new InvalidOperationException(ex.Message, ex);
      }
    }

    /// <summary>
    /// Encapsulates the result of a bipartition computation.
    /// </summary>
    public sealed class Result
    {
      private bool isBipartite;
      private Partition firstPartition;
      private Partition secondPartition;
      private ResultItemMapping<INode, Partition> partitionMapping;

      internal Result(){
      }

      /// <summary>
      /// Returns whether or not the graph is bipartite.
      /// </summary>
      /// <remarks>
      /// If this returns <c>false</c>, it isn't meaningful to call the methods
      /// <see cref="FirstPartition"/>, <see cref="SecondPartition"/> and <see cref="NodePartitions"/>.
      /// </remarks>
      public bool IsBipartite
      {
        get
        {
          return isBipartite;
        }
        internal set
        {
          isBipartite = value;
        }
      }

      /// <summary>
      /// The first partition of this computation.
      /// </summary>
      [NotNull]
      public Partition FirstPartition
      {
        get
        {
          return firstPartition;
        }
        internal set
        {
          firstPartition = value;
        }
      }

      /// <summary>
      /// The second partition of this computation.
      /// </summary>
      [NotNull]
      public Partition SecondPartition
      {
        get
        {
          return secondPartition;
        }
        internal set
        {
          secondPartition = value;
        }
      }

      /// <summary>
      /// A mapping that maps nodes to the partitions that they belong to.
      /// </summary>
      [NotNull]
      public ResultItemMapping<INode, Partition> NodePartitions
      {
        get
        {
          return partitionMapping;
        }
        internal set
        {
          partitionMapping = value;
        }
      }

      /// <summary>
      /// Returns whether or not the given nodes belong to the same partition.
      /// </summary>
      public bool InSamePartition([NotNull] INode node1, [NotNull] INode node2)
      {
        // Uses reference equality, matching the identity rule for Partition. For a non-bipartite
        // result the mapping is empty, so the outcome depends on what the mapping returns for
        // unknown nodes.
        return NodePartitions[node1] == NodePartitions[node2];
      }
    }

    /// <summary>
    /// Represents a partition computed by a bipartition computation.
    /// </summary>
    /// <remarks>
    /// Two instances of this class should refer to the same group of bipartition computation results
    /// if and only if they refer to the same object instance.
    /// </remarks>
    public sealed class Partition
    {
      private ResultItemCollection<INode> nodes;
      /// <summary>
      /// Partitions are immutable after construction; only RunImpl creates them.
      /// </summary>
      internal Partition(ResultItemCollection<INode> partitionNodes){
        Nodes = partitionNodes;
      }

      /// <summary>
      /// All nodes of this partition.
      /// </summary>
      [NotNull]
      public ResultItemCollection<INode> Nodes
      {
        get
        {
          return nodes;
        }
        private set
        {
          nodes = value;
        }
      }
    }
  }
}
