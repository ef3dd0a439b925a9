using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// Provides graph structure analysis algorithms for an <see cref="IGraph"/>.
  /// </summary>
  public sealed class GraphStructureAnalyzer {
    readonly IGraph _graph;

    /// <summary>
    /// Initializes a new instance of the <see cref="GraphStructureAnalyzer"/> for the specified graph.
    /// </summary>
    /// <param name="graph">The graph to analyze.</param>
    /// <exception cref="ArgumentNullException">Thrown if the graph is <see langword="null" />.</exception>
    public GraphStructureAnalyzer([NotNull()]IGraph graph) {
      if (graph == null) {
        throw new ArgumentNullException("graph");
      }
      this._graph = graph;
    }

    /// <summary>
    /// Gets the <see cref="TelriVanAdapter.TelriVan"/> of the analyzed graph.
    /// </summary>
    Algorithms.Graph TelriVan {
      get {
        // A new adapter and algorithm graph are built on every access. Each analysis call
        // therefore sees the current state of _graph, at the cost of a conversion per call.
        return new TelriVanAdapter(_graph).TelriVan;
      }
    }

    /// <summary>
    /// Determines whether the given graph is acyclic.
    /// </summary>
    /// <param name="directed">If <see langword="true" /> (default), the algorithm will consider the direction of the 
    /// edges in this graph.
    /// If <see langword="false" />, edge directions will be ignored.</param>
    /// <returns>True, if the graph has no directed cycle when using directed mode, or no undirected cycle in undirected mode.</returns>
    /// <exception cref="InvalidOperationException">Thrown if the underlying algorithm fails.</exception>
    public bool IsAcyclic(bool directed = true) {
      try {
        // Undirected acyclicity is the same as being an undirected forest. The directed check
        // ranks into a scratch array sized to the node count and returns only whether it
        // succeeded.
        return directed ? zaldaNia.Algorithms.NodeOrders.Topological(TelriVan, new int[_graph.Nodes.Count]) : IsForest(false);
      } catch (Exception e) {
        // Any failure from the underlying algorithm is rethrown as InvalidOperationException with
        // the original kept as the inner exception. The other wrapped methods follow the same
        // pattern.
        throw new InvalidOperationException(e.Message, e);
      }
    }

    /// <summary>
    /// Determines whether the given graph is cyclic.
    /// </summary>
    /// <param name="directed">If <see langword="true" /> (default), the algorithm will consider the direction of the 
    /// edges in this graph.
    /// If <see langword="false" />, edge directions will be ignored.</param>
    /// <returns>True, if the graph has a directed cycle when using directed mode, or an undirected cycle in undirected mode.</returns>
    /// <exception cref="InvalidOperationException">Thrown if the underlying algorithm fails.</exception>
    public bool IsCyclic(bool directed = true) {
      return !IsAcyclic(directed);
    }
    
    /// <summary>
    /// Determines whether this graph can be drawn in the plane without crossing edges.
    /// </summary>
    public bool IsPlanar() {
      try {
        return GraphChecker.IsPlanar(TelriVan);
      } catch (Exception e) {
        throw new InvalidOperationException(e.Message, e);
      }
    }

    /// <summary>
    /// Determines whether the given graph is connected.
    /// </summary>
    public bool IsConnected() {
      try {
        return GraphConnectivity.IsConnected(TelriVan);
      } catch (Exception e) {
        throw new InvalidOperationException(e.Message, e);
      }
    }

    /// <summary>
    /// Determines whether the given graph is strongly connected.
    /// </summary>
    public bool IsStronglyConnected() {
      try {
        return GraphConnectivity.IsStronglyConnected(TelriVan);
      } catch (Exception e) {
        throw new InvalidOperationException(e.Message, e);
      }
    }

    /// <summary>
    /// Determines whether the graph is biconnected.
    /// </summary>
    /// <returns>True, if the graph is biconnected.</returns>
    public bool IsBiconnected() {
      try {
        return GraphConnectivity.IsBiconnected(TelriVan);
      } catch (Exception e) {
        throw new InvalidOperationException(e.Message, e);
      }
    }

    /// <summary>
    /// Determines whether the graph is bipartite.
    /// A graph is bipartite if its node set can be partitioned into two independent sets.
    /// </summary>
    /// <returns>True, if the graph is bipartite.</returns>
    public bool IsBipartite() {
      try {
        return Bipartitions.IsBipartite(TelriVan);
      } catch (Exception e) {
        throw new InvalidOperationException(e.Message, e);
      }
    }
    
    /// <summary>
    /// Determines whether the graph is an n-ary tree.
    /// </summary>
    /// <param name="n">The maximum number of children of a node.</param>
    /// <returns>True, if the graph is an n-ary tree.</returns>
    public bool IsNaryTree(int n) {
      try {
        return Trees.IsNaryTree(TelriVan, n);
      } catch (Exception e) {
        throw new InvalidOperationException(e.Message, e);
      }
    }

    /// <summary>
    /// Determines whether the given graph is a tree.
    /// </summary>
    /// <param name="directed">If <see langword="true" /> (default), the algorithm will consider the direction of the 
    /// edges in this graph.
    /// If <see langword="false" />, edge directions will be ignored.</param>
    /// <returns>True, if the graph is a tree.</returns>
    public bool IsTree(bool directed = true) {
      try {
        // Directed mode requires a rooted tree, with edges pointing away from a single root.
        // Undirected mode only requires a tree shape.
        return directed ? Trees.IsRootedTree(TelriVan) : Trees.IsTree(TelriVan);
      } catch (Exception e) {
        throw new InvalidOperationException(e.Message, e);
      }
    }

    /// <summary>
    /// Determines whether the given graph is a forest.
    /// </summary>
    /// <param name="directed">If <see langword="true" /> (default), the algorithm will consider the direction of the 
    /// edges in this graph. If <see langword="false" />, edge directions will be ignored.</param>
    /// <returns>True, if the graph is a forest.</returns>
    public bool IsForest(bool directed = true) {
      try {
        return Trees.IsForest(TelriVan, directed);
      } catch (Exception e) {
        throw new InvalidOperationException(e.Message, e);
      }
    }
    
    /// <summary>
    /// Determines whether the graph has self-loops, i.e. whether there are edges connecting a node with itself.
    /// </summary>
    /// <returns>True, if the graph has self-loops.</returns>
    public bool HasSelfLoops() {
      foreach (IEdge edge in _graph.Edges) {
        if (edge.IsSelfloop()) {
          return true;
        }
      }
      return false;
    }
    
    /// <summary>
    /// Determines whether the graph is simple, that is, whether it is empty or it does not have multiple edges,
    /// or self-loops.
    /// </summary>
    /// <returns>True, if the graph is simple.</returns>
    public bool IsSimple() {
      HashSet<EdgeEndpoints> hashSet = new HashSet<EdgeEndpoints>();
      foreach (IEdge edge in _graph.Edges) {
        // Edges whose endpoints are not both nodes make the graph non-simple. EdgeEndpoints is
        // built with directed set to false, so an edge and its reverse between the same two nodes
        // count as a repeated edge.
        if (!(edge.SourcePort.Owner is INode) || !(edge.TargetPort.Owner is INode) || edge.IsSelfloop() || !hashSet.Add(new EdgeEndpoints(edge, false))) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Determines whether there are multi-edges, i.e. more than one edge is between a source and a target node.
    /// When <paramref name="directed" /> is <see langword="false" /> both directions are considered. 
    /// </summary>
    /// <param name="directed">If <see langword="true" /> (default), the algorithm will consider the direction of the 
    /// edges in this graph.
    /// If <see langword="false" />, edge directions will be ignored.</param>
    /// <returns>True, if the graph has multi-edges.</returns>
    public bool HasMultipleEdges(bool directed = true) {
      HashSet<EdgeEndpoints> edgeSet = new HashSet<EdgeEndpoints>();
      foreach (IEdge edge in _graph.Edges) {
        // If Add fails, an earlier edge has the same endpoints. In undirected mode this includes
        // the reversed pair, so A to B followed by B to A counts as a repeat.
        if (!edgeSet.Add(new EdgeEndpoints(edge, directed))) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Performs a topological sort of the nodes.
    /// Returns an <see cref="IEnumerable{INode}"/> containing all nodes of this graph such that for each simple directed 
    /// edge (v,n) the node v appears before n in the ordering.
    /// The given graph has to be acyclic.
    /// Parallel edges and self-loops are allowed.
    /// </summary>
    [NotNull()]
    public IEnumerable<INode> GetTopologicalOrder() {
      Dictionary<INode, int> remainingInDegree = new Dictionary<INode, int>();
      Dictionary<INode, int> topOrder = new Dictionary<INode, int>();
      // This list is used as a stack of nodes whose remaining in-degree is zero.
      var orderStack = new List<INode>();
      foreach (INode v in _graph.Nodes) {
        // A self-loop counts toward the node's own in-degree and can only be released by the node
        // itself. Self-loops are therefore subtracted here and skipped when edges are consumed.
        remainingInDegree[v] = _graph.InDegree(v);
        foreach (var edge in _graph.OutEdgesAt(v)) {
          if (edge.IsSelfloop()) {
            remainingInDegree[v]--;
          }
        }
        if (remainingInDegree[v] == 0) {
          orderStack.Add(v);
        }
        // A rank of -1 marks a node that has not been numbered yet.
        topOrder[v] = -1;
      }
      int nextRank = 0;
      while (orderStack.Count > 0) {
        INode v = orderStack[orderStack.Count - 1];
        orderStack.RemoveAt(orderStack.Count - 1);
        // The stack is LIFO, so among nodes that are ready together, the most recently freed node
        // is numbered first. The result is one valid order, not a breadth-first one.
        topOrder[v] = nextRank++;
        foreach (var edge in _graph.OutEdgesAt(v)) {
          INode node = edge.GetTargetNode();
          if (node == null) {
            throw new InvalidOperationException("Graph contains edge-to-edge connections.");
          }
          if (edge.IsSelfloop()) {
            continue;
          }
          // A node goes onto the stack only when its last incoming edge is consumed. With parallel
          // edges, in-degree counts each copy, so each copy decrements once and the count still
          // reaches zero exactly once.
          if (0 == --remainingInDegree[node]) {
            orderStack.Add(node);
          }
        }
      }
      // Nodes on a cycle never reach an in-degree of zero, so they are never numbered. For
      // example, with 5 nodes of which 3 form a cycle, nextRank stops at 2.
      if (nextRank != _graph.Nodes.Count) {
        throw new InvalidOperationException("Graph must be acyclic.");
      }
      INode[] res = new INode[_graph.Nodes.Count];
      foreach (var node in _graph.Nodes) {
        // Every node has a distinct rank from 0 to Count-1 at this point, so this fills every slot
        // of res.
        res[topOrder[node]] = node;
      }
      return res;
    }

    /// <summary>
    /// Structure that compares edges by their source and target owners.
    /// </summary>
    struct EdgeEndpoints : IEquatable<EdgeEndpoints> {
      readonly IEdge _edge;
      readonly bool _directed;

      public EdgeEndpoints(IEdge edge, bool directed) {
        this._edge = edge;
        this._directed = directed;
      }

      public bool Equals(EdgeEndpoints other) {
        bool source = _edge.SourcePort.Owner == other._edge.SourcePort.Owner;
        bool target = _edge.TargetPort.Owner == other._edge.TargetPort.Owner;
        if (_directed) {
          return source && target;
        }
        // In undirected mode, an edge also equals another edge whose endpoints are swapped.
        return (source && target) || (_edge.SourcePort.Owner == other._edge.TargetPort.Owner
                                      && _edge.TargetPort.Owner == other._edge.SourcePort.Owner);
      }

      public override bool Equals(object other) {
        if (ReferenceEquals(null, other)) {
          return false;
        }
        return other is EdgeEndpoints && Equals((EdgeEndpoints) other);
      }

      public override int GetHashCode() {
        if (_directed) {
          // Directed hashing weights the source by 31 so that an A to B edge and a B to A edge
          // tend to land in different buckets. This hash must stay consistent with Equals.
          return _edge.SourcePort.Owner.GetHashCode() * 31 + _edge.TargetPort.Owner.GetHashCode();
        }
        // The undirected hash adds the two owners' hashes, so an edge and its reverse always hash
        // alike. Equals treats them as equal, and the hashes have to match for that.
        return _edge.SourcePort.Owner.GetHashCode() + _edge.TargetPort.Owner.GetHashCode();
      }
    }
  }
}
