using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Utils;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// Provides a hierarchical clustering method.
  /// </summary>
  public class HierarchicalClustering
  {
    /// <summary>
    /// Defines different metrics to calculate the distance between two nodes.
    /// </summary>
    [NotNull]
    public static readonly Func<INode, INode, double> Euclidean = (source, target) => source.Layout.GetCenter().DistanceTo(target.Layout.GetCenter());

    /// <summary>
    /// Defines different metrics to calculate the distance between two nodes.
    /// </summary>
    [NotNull]
    public static readonly Func<INode, INode, double> EuclideanSquared = (source, target) => (target.Layout.GetCenter() - source.Layout.GetCenter()).SquaredVectorLength;

    /// <summary>
    /// Defines different metrics to calculate the distance between two nodes.
    /// </summary>
    [NotNull]
    public static readonly Func<INode, INode, double> Manhattan = (source, target) =>
    {
      var sourcePoint = source.Layout.GetCenter();
      var targetPoint = target.Layout.GetCenter();
      // Example: centres at (0,0) and (3,4) give 7, against 5 for Euclidean.
      return Math.Abs(targetPoint.X - sourcePoint.X) + Math.Abs(targetPoint.Y - sourcePoint.Y);
    };

    [NotNull]
    private Func<INode, INode, double> metric = Euclidean;
    /// <summary>
    /// Gets/sets the metric used to calculate the distance between two nodes.
    /// </summary>
    /// <remarks>Defaults to <see cref="Euclidean"/>.</remarks>
    /// <exception cref="ArgumentNullException">If the given value is <see langword="null"/>.</exception>
    [NotNull]
    public Func<INode, INode, double> Metric
    {
      get
      {
        return metric;
      }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        metric = value;
      }
    }

    private LinkageMethod linkage; // the linkage method used to combine multiple nodes

    /// <summary>
    /// Gets/sets the used linkage method that defines how to combine multiple nodes that behave as one when an agglomeration step takes place.
    /// </summary>
    /// <remarks>Defaults to <see cref="LinkageMethod.Single"/>.</remarks>
    /// <exception cref="ArgumentException">If the given value is not a valid <see cref="LinkageMethod"/>.</exception>
    [DefaultValue(LinkageMethod.Single)]
    public LinkageMethod Linkage
    {
      get
      {
        return linkage;
      }
      set
      {
        // Only the three defined members are accepted; casting some other integer to LinkageMethod
        // throws here.
        switch (value)
        {
          case LinkageMethod.Single:
          case LinkageMethod.Average:
          case LinkageMethod.Complete:
            break;
          default:
            throw new ArgumentException("Must be a valid LinkageMethod value");
        }
        linkage = value;
      }
    }

    /// <summary>
    /// Values of 0 or below mean "not set"; RunClustering then falls back to the cutoff.
    /// </summary>
    private int clusterCount = -1; // the cluster count as requested by the user

    /// <summary>
    /// Gets/sets the maximum number of clusters that the hierarchical clustering algorithm should calculate.
    /// </summary>
    /// <remarks>Must be positive. Defaults to <c>-1</c>.</remarks>
    [DefaultValue(-1)]
    public int ClusterCount
    {
      get
      {
        return clusterCount;
      }
      set
      {
        clusterCount = value;
      }
    }

    /// <summary>
    /// Negative means "not set"; RunClustering then falls back to a single cluster unless a count
    /// is set.
    /// </summary>
    private double cutoff = -1; // the global cut-off

    /// <summary>
    /// Gets/sets the cut-off value to determine where to cut the hierarchical tree into clusters.
    /// </summary>
    /// <remarks>Must be positive. Defaults to <c>-1.0</c>.</remarks>
    [DefaultValue(-1.0)]
    public double Cutoff
    {
      get
      {
        return cutoff;
      }
      set
      {
        cutoff = value;
      }
    }

    /// <summary>
    /// Runs this hierarchical clustering instance using the current configuration to cluster the given graph.
    /// </summary>
    /// <exception cref="InvalidOperationException">If the hierarchical clustering failed.</exception>
    [NotNull]
    public Result Run([NotNull] IGraph graph)
    {
      return RunClustering(graph);
    }

    /// <summary>
    /// Schedules <see cref="Run"/> to be executed as a background task.
    /// </summary>
    /// <exception cref="InvalidOperationException">If the hierarchical clustering failed.</exception>
    [NotNull]
    public Task<Result> RunAsync([NotNull] IGraph graph)
    {
      // The graph is read on a background thread, so it should not be changed until the task
      // completes.
      return TaskUtilities.TaskFromResult(() => RunClustering(graph));
    }

    private Result RunClustering(IGraph graph)
    {
      try
      {
        var telrivanAdapter = new TelriVanAdapter(graph);
        var hierarchicalClusteringYAlgorithm = new MetricDistanceProvider(telrivanAdapter, Metric);
        var hierarchicalClusterModel = Groups.HierarchicalClustering(telrivanAdapter.TelriVan,
            hierarchicalClusteringYAlgorithm, ConvertLinkage(Linkage));

        var dictMap = new DictionaryMapper<INode, DendrogramNode>();
        DendrogramNode root = BuildDendrogram(telrivanAdapter, hierarchicalClusterModel, dictMap);
        var result = new Result(graph, root, dictMap);
        // A positive cluster count takes precedence over the cutoff. A non-negative cutoff is used
        // only when no count is set, and with both at their default of -1 everything falls into a
        // single cluster.
        if (ClusterCount > 0)
        {
          result.ApplyClusterCount(ClusterCount);
        }
        else if (Cutoff >= 0)
        {
          result.ApplyCutoff(Cutoff);
        }
        else
        {
          result.ApplyClusterCount(1);
        }
        return result;
      }
      catch (Exception exc)
      {
        // Any failure, including one from the metric or the graph adapter, surfaces as
        // InvalidOperationException, as documented on Run and RunAsync. The original exception is
        // kept as the inner exception.
        throw new InvalidOperationException(exc.Message, exc);
      }
    }


    private static zaldaNia.Algorithms.Linkage ConvertLinkage(LinkageMethod linkageMethod)
    {
      LinkageMethod method = linkageMethod;
      switch (method)
      {
        case LinkageMethod.Single:
          return zaldaNia.Algorithms.Linkage.Single;
        case LinkageMethod.Complete:
          return zaldaNia.Algorithms.Linkage.Complete;
        // Average and any other value map to Average. The Linkage setter already rejects values
        // outside the enum.
        default:
          return zaldaNia.Algorithms.Linkage.Average;
      }
    }

    /// <summary>
    /// Encapsulates the result of an hierarchical clustering and provides some methods to adapt the
    /// clustering based on different criteria to adjust the hierarchical clustering to the needs.
    /// </summary>
    /// <seealso cref="Run"/>
    /// <seealso cref="ChangeClusterCount"/>
    /// <seealso cref="ChangeCutoff"/>
    public sealed class Result
    {
      private readonly IGraph graph; // the graph the hierarchical clustering was calculated for
      private readonly DictionaryMapper<INode, DendrogramNode> dendrogramNodes; // a mapping from a node to the lowest inner node the node belongs to within the dendogram

      private ResultItemMapping<INode, int> clusterIdMapping; // the mapping from nodes to their cluster id (type int)
      private ResultItemMapping<INode, Cluster> clusterMapping; // the mapping from nodes to the clusters into whose they were assigned
      private ResultItemCollection<Cluster> clusterCollection; // the collection of computer clusters
      private DendrogramNode root; // the root node of the dendogram

      internal Result(IGraph graph, DendrogramNode root, DictionaryMapper<INode, DendrogramNode> dendrogramNodes)
      {
        this.graph = graph;
        DendrogramRoot = root;
        this.dendrogramNodes = dendrogramNodes;
      }

      /// <summary>
      /// Gets the mapping from nodes to their cluster id (type <see cref="System.Int32" />).
      /// </summary>
      /// <value>The mapping.</value>
      [NotNull]
      public ResultItemMapping<INode, int> NodeClusterIds
      {
        get
        {
          return clusterIdMapping;
        }
        internal set
        {
          clusterIdMapping = value;
        }
      }

      /// <summary>
      /// Gets the mapping from nodes to the clusters into whose they were assigned.
      /// </summary>
      /// <value>The mapping.</value>
      [NotNull]
      public ResultItemMapping<INode, Cluster> NodeClusters
      {
        get
        {
          return clusterMapping;
        }
        internal set
        {
          clusterMapping = value;
        }
      }

      /// <summary>
      /// Gets the collection of computer clusters.
      /// </summary>
      [NotNull]
      public ResultItemCollection<Cluster> Clusters
      {
        get
        {
          return clusterCollection;
        }
        internal set
        {
          clusterCollection = value;
        }
      }

      /// <summary>
      /// The root node of the dendrogram representing the overall hierarchical clustering.
      /// </summary>
      /// <remarks>The tree structure represented by the <see cref="DendrogramNode">dendrogram nodes</see> can be used to further analyze
      /// the results of the hierarchical clustering algorithm.</remarks>
      [NotNull]
      public DendrogramNode DendrogramRoot
      {
        get
        {
          return root;
        }
        internal set
        {
          root = value;
        }
      }

      /// <summary>
      /// Finds the node of the dendogram structure that describes the given graph node.
      /// </summary>
      [NotNull]
      public DendrogramNode GetDendrogramNode([NotNull] INode node)
      {
        if (node == null)
        {
          throw new ArgumentNullException("node");
        }
        // Graph nodes map to their leaf dendrogram node, because only leaves are entered in this
        // mapping.
        return dendrogramNodes[node];
      }

      /// <summary>
      /// Creates a new <see cref="Result" /> instance that contains clusters with at most the given number of clusters.
      /// </summary>
      [NotNull]
      public Result ChangeClusterCount(int clusterCount)
      {
        // Counts above the node count are allowed and yield one cluster per node.
        if (clusterCount < 1)
        {
          throw new ArgumentException("cluster count may not be below 1", "clusterCount");
        }
        // The new Result shares the dendrogram and node mapping with this one and builds only new
        // cluster collections, so re-cutting does not rerun the clustering.
        var hierarchicalClustering = new Result(graph, DendrogramRoot, dendrogramNodes);
        hierarchicalClustering.ApplyClusterCount(clusterCount);
        return hierarchicalClustering;
      }

      /// <summary>
      /// Creates a new <see cref="Result" /> instance whose clusters are determined by the given cut-off value.
      /// </summary>
      [NotNull]
      public Result ChangeCutoff(double cutoff)
      {
        // Zero is allowed; it puts each node in its own cluster unless some merges happened at
        // distance 0.
        if (cutoff < 0)
        {
          throw new ArgumentException("Cutoff may not be negative");
        }
        var hierarchicalClustering = new Result(graph, DendrogramRoot, dendrogramNodes);
        hierarchicalClustering.ApplyCutoff(cutoff);
        return hierarchicalClustering;
      }

      internal void ApplyClusterCount(int count)
      {
        var mapping = new DictionaryMapper<INode, int>();
        var clusters = new List<Cluster>();
        var nodeToClusterMapping = new DictionaryMapper<INode, Cluster>();
        Cluster cluster;
        // A count of 1 puts every node in cluster 0 without walking the dendrogram.
        if (count == 1)
        {
          // all into one cluster
          cluster = new Cluster { Nodes = ResultItemCollection<INode>.FromList(graph.Nodes.ToList()) };
          clusters.Add(cluster);
          foreach (INode node in graph.Nodes)
          {
            nodeToClusterMapping[node] = cluster;
            mapping[node] = 0;
          }
        }
        else if (count >= graph.Nodes.Count)
        {
          foreach (INode node in graph.Nodes)
          {
            Cluster singleNodeCluster = (new Cluster
            {
              Nodes = ResultItemCollection<INode>.FromList(new[] { node })
            });
            clusters.Add(singleNodeCluster);
            nodeToClusterMapping[node] = singleNodeCluster;
            // Cluster ids are indices into the clusters list, so the id of a node always matches
            // the position of its cluster in Clusters.
            mapping[node] = clusters.Count - 1;
          }
        }
        else
        {
          var priorityQueue = new Queue<DendrogramNode>();
          var lst = new List<DendrogramNode>();
          priorityQueue.Enqueue(DendrogramRoot);
          while (priorityQueue.Count > 0)
          {
            DendrogramNode dendrogramNode = priorityQueue.Dequeue();
            lst.Add(dendrogramNode);
            // Leaves have no children, so the walk stops there; every node of the dendrogram ends
            // up in the list exactly once.
            foreach (DendrogramNode child in dendrogramNode.Children.OrderByDescending(n => n.DissimilarityValue))
            {
              priorityQueue.Enqueue(child);
            }
          }
          // The breadth-first walk lists every node after its ancestors; the stable sort keeps
          // that order among equal dissimilarities and puts leaves last, so no inner node is cut
          // before an ancestor of the same value.
          lst = lst.OrderByDescending(n => n.DissimilarityValue).ThenBy(n => n.IsLeaf).ToList();

          // Cutting the count-1 largest inner nodes leaves exactly count subtrees; their children
          // that were not cut themselves become the clusters. Example: count 3 cuts the root and
          // the next highest node, giving three clusters.
          var innerNodesToCut = new HashSet<DendrogramNode>(lst.Take(count - 1));
          // Except keeps a cut node from also being emitted as a cluster when its parent was cut
          // too, so every graph node lands in exactly one cluster.
          var clusterNodes = innerNodesToCut.SelectMany((n) => n.Children).Except(innerNodesToCut);

          foreach (DendrogramNode nd in clusterNodes)
          {
            IListEnumerable<INode> clusterContents = nd.ClusterNodes;
            var cls = new Cluster
            {
              Nodes = ResultItemCollection<INode>.FromListEnumerable(clusterContents)
            };
            clusters.Add(cls);
            foreach (INode n in clusterContents)
            {
              nodeToClusterMapping[n] = cls;
              mapping[n] = clusters.Count - 1;
            }
          }

        }

        NodeClusterIds = new ResultItemMapping<INode, int>(mapping);
        NodeClusters = new ResultItemMapping<INode, Cluster>(nodeToClusterMapping);
        Clusters = ResultItemCollection<Cluster>.FromList(clusters);
      }

      internal void ApplyCutoff(double cutoff)
      {
        var clusterList = new List<Cluster>();

        // A stack gives a depth-first walk; the order of clusters, and so their ids, follows that
        // walk.
        var queue = new Stack<DendrogramNode>();
        queue.Push(DendrogramRoot);
        while (queue.Count > 0)
        {
          DendrogramNode element = queue.Pop();
          // A subtree whose merge distance is at most the cutoff is kept whole as one cluster;
          // otherwise its children are examined. Leaves have dissimilarity 0, so any non-negative
          // cutoff stops at a leaf at the latest.
          if (element.DissimilarityValue <= cutoff)
          {
            clusterList.Add(new Cluster { Nodes = ResultItemCollection<INode>.FromListEnumerable(element.ClusterNodes) });
          }
          else
          {
            foreach (DendrogramNode child in element.Children)
            {
              queue.Push(child);
            }
          }
        }

        var nodeClusters = new DictionaryMapper<INode, Cluster>();
        var nodeClusterIds = new DictionaryMapper<INode, int>();
        // Ids are assigned only after the walk so that the id of a node equals the index of its
        // cluster in clusterList.
        for (int i = 0; i < clusterList.Count; i++)
        {
          Cluster cluster = clusterList[i];
          foreach (INode node in cluster.Nodes)
          {
            nodeClusters[node] = cluster;
            nodeClusterIds[node] = i;
          }
        }

        NodeClusterIds = new ResultItemMapping<INode, int>(nodeClusterIds);
        NodeClusters = new ResultItemMapping<INode, Cluster>(nodeClusters);
        Clusters = ResultItemCollection<Cluster>.FromList(clusterList);
      }
    }

    /// <summary>
    /// A node of the resulting dendrogram which describes the result of the applied hierarchical clustering.
    /// </summary>
    public sealed class DendrogramNode
    {
      internal DendrogramNode()
      {
      }

      private DendrogramNode parent; // this node's parent
      /// <summary>
      /// Gets the parent node of this node within the dendrogram structure of the hierarchical clustering.
      /// </summary>
      /// <remarks>Will be <see langword="null"/> for the root node of the dendrogram.</remarks>
      [CanBeNull]
      public DendrogramNode Parent
      {
        get
        {
          return parent;
        }
        internal set
        {
          parent = value;
        }
      }

      private IListEnumerable<DendrogramNode> children; // the children of this node
      /// <summary>
      /// Gets the children of this node within the dendrogram structure of the hierarchical clustering.
      /// </summary>
      /// <remarks>Will be an empty collection if <see cref="IsLeaf"/> is <see langword="true"/>.</remarks>
      [NotNull]
      public IListEnumerable<DendrogramNode> Children
      {
        get { return children; }
        internal set { children = value; }
      }

      private int level; // the level in the dendrogram
      /// <summary>
      /// Gets the level of this node within the dendrogram structure of the hierarchical clustering.
      /// </summary>
      public int Level
      {
        get
        {
          return level;
        }
        internal set
        {
          level = value;
        }
      }

      private double dissimilarityValue; // the cluster-specific dissimilarity value
      /// <summary>
      /// Gets the dissimilarity value (or combined cluster distance) for this node.
      /// </summary>
      /// <remarks>For leafs, this value is <c>0</c>.</remarks>
      public double DissimilarityValue
      {
        get
        {
          return dissimilarityValue;
        }
        internal set
        {
          dissimilarityValue = value;
        }
      }

      /// <summary>
      /// Whether this node is a leaf node (i.e. represents a single node of the graph).
      /// </summary>
      /// <remarks>If this value is <see langword="true"/>, <see cref="ClusterNodes"/> will be a collection with only one element.</remarks>
      public bool IsLeaf => !ReferenceEquals(Node, null);

      private INode node; // only for leaf nodes
      /// <summary>
      /// Gets the node that this node represents only if <see cref="IsLeaf"/> is <see langword="true" />, otherwise it will be <see langword="null"/>.
      /// </summary>
      [CanBeNull]
      public INode Node
      {
        get { return node; }
        internal set { node = value; }
      }

      private IListEnumerable<INode> clusterNodes; // all nodes below this node
      /// <summary>
      /// Gets the graph nodes included in the cluster this node represent.
      /// </summary>
      /// <remarks>If <see cref="IsLeaf"/> is <see langword="true"/> this collection will only
      /// contain one element which is the <see cref="Node"/>.</remarks>
      [NotNull]
      public IListEnumerable<INode> ClusterNodes
      {
        get { return clusterNodes; }
        internal set { clusterNodes = value; }
      }
    }

    private sealed class MetricDistanceProvider : Groups.INodeDistanceProvider
    {
      private readonly TelriVanAdapter adapter;
      private readonly Func<INode, INode, double> metric;

      public MetricDistanceProvider([NotNull] TelriVanAdapter adapter, [NotNull] Func<INode, INode, double> metric)
      {
        this.adapter = adapter;
        this.metric = metric;
      }

      /// <summary>
      /// Source and target are nodes of the adapter's copy, so they are translated back to the
      /// original graph nodes before the user metric is called.
      /// </summary>
      public double GetDistance(Node source, Node target)
      {
        // The Metric setter rejects null, so this branch only matters if the provider is built
        // with a null metric.
        if (metric == null)
        {
          return 0;
        }
        return metric(adapter.GetOriginalNode(source), adapter.GetOriginalNode(target));
      }
    }

    #region Nested types for building up the internal hierarchical clustering representation

    /// <summary>
    /// One of different methods to merge multiple nodes into one cluster.
    /// </summary>
    public enum LinkageMethod
    {
      /// <summary>
      /// The distance between a cluster and another node is defined as the minimum distance between an object in the cluster and that other node. 
      /// </summary>
      Single,
      /// <summary>
      /// The distance between a cluster and another node is defined as the maximum distance between an object in the cluster and that other node.
      /// </summary>
      Complete,
      /// <summary>
      /// The distance between a cluster and another node is defined as the average of all distances between objects in the cluster and that other node.
      /// </summary>
      Average,
    }

    private static DendrogramNode BuildDendrogram(TelriVanAdapter adapter, Groups.Dendrogram dendrogram, DictionaryMapper<INode, DendrogramNode> nodeMapping)
    {
      // 1. create DendrogramNode instances for all nodes in the dendogram
      var dictionary = new Dictionary<Node, DendrogramNode>();

      INodeCursor cursor = dendrogram.GetNodeCursor();
      while (cursor.Ok)
      {
        Node node = cursor.Node;

        // Inner dendrogram nodes have no original node, so inode is null for them and they get no
        // Node.
        INode inode = adapter.GetOriginalNode(dendrogram.GetOriginalNode(node));

        var dn = new DendrogramNode
        {
          Level = dendrogram.GetLevel(node),
          DissimilarityValue = dendrogram.GetDissimilarityValue(node),
          Node = inode
        };

        dictionary[node] = dn;
        // Only leaves go into the public node mapping; inner nodes have no graph node to key on.
        if (!ReferenceEquals(inode, null))
        {
          nodeMapping[inode] = dn;
        }
        cursor.Next();
      }

      // 2. connect the DendrogramNode instances 
      foreach (var kvp in dictionary)
      {
        Node node = kvp.Key;
        DendrogramNode dn = kvp.Value;
        NodeList children = dendrogram.GetChildren(node);
        dn.Children = new ListEnumerable<DendrogramNode>(children.Cast<Node>().Select(child => dictionary[child]).ToList());

        foreach (Node child in children)
        {
          DendrogramNode cdn = dictionary[child];
          cdn.Parent = dn;
        }

        // Each inner node stores all graph nodes below it in flattened form, so cutting needs no
        // walk down the subtree.
        dn.ClusterNodes = new ListEnumerable<INode>(dendrogram.GetClusterNodes(node).SelectMany<NodeList, INode>(adapter.CreateNodeEnumerable).ToList());
      }
      // The root keeps a null Parent, because no node lists it as a child.
      return dictionary[dendrogram.Root];
    }
    #endregion
  }
}
