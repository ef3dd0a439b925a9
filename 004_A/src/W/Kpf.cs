using System;

namespace W
{
	/// <summary>
	/// This layout stage normalizes the order of edges and nodes of a graph. For this to work, a <code>DataProvider</code>
	/// must be registered with the graph, that associates values to the nodes and edges of the graph that can be used
	/// for sorting (see <code>COMPARABLE_EDGE_DPKEY</code> and 
	/// <code>COMPARABLE_NODE_DPKEY</code>).
	/// </summary>
  public class Kpf : iY
  {
    public Kpf() {
    }

    /// <summary>
    /// Creates a new instance of <code>NormalizingGraphElementOrderStage</code> with the 
    /// specified core stage.
    /// </summary>
    /// <param name="coreStage">the core stage for the new instance</param>
    public Kpf(Hc coreStage) : base(coreStage) {
    }

    /// <summary>
    /// This implementation returns <code>true</code> always.
    /// </summary>
    public override bool HU(sv graph) {
      return true;
    }

	  public static readonly Object G = "y.layout.NormalizingGraphElementOrderStage.COMPARABLE_NODE_DPKEY";

	  public static readonly Object h = "y.layout.NormalizingGraphElementOrderStage.COMPARABLE_EDGE_DPKEY";
	
    /// <summary>
    /// Performs the normalization.
    /// </summary>
    /// <param name="graph">The graph to be laid out.</param>
    public override void Hf(sv graph) {
      sH[] nodes = graph.r();
      Kz[] edges = graph.g();
      Kg comparableNodeDp = graph.Hj(Kpf.G);
      Kg comparableEdgeDp = graph.Hj(Kpf.h);
      // Both providers are checked before anything is reordered, so a missing key leaves the graph
      // unchanged.
      if (comparableNodeDp == null) {
        throw new System.InvalidOperationException("Required DataProvider not registered with graph using key COMPARABLE_NODE_DPKEY.");
      }
      if (comparableEdgeDp == null) {
        throw new System.InvalidOperationException("Required DataProvider not registered with graph using key COMPARABLE_EDGE_DPKEY.");
      }

      System.Collections.IComparer nodeComparer = Kd.h(comparableNodeDp);
      Kd.m(nodes, nodeComparer);
      System.Collections.IComparer edgeComparer = Kd.h(comparableEdgeDp);
      Kd.m(edges, edgeComparer);
      // Every element is removed first: edges before nodes, because an edge needs its end nodes
      // while it is in the graph.
      for (int index = 0; index < edges.Length; index++) {
        graph.Z(edges[index]);
      }
      for (int index = 0; index < nodes.Length; index++) {
        graph.Z(nodes[index]);
      }
      // Nodes are reinserted before edges so each edge finds both ends present; the sorted order
      // becomes the graph's element order.
      for (int index = 0; index < nodes.Length; index++) {
        graph.HW(nodes[index]);
      }
      for (int index = 0; index < edges.Length; index++) {
        graph.HW(edges[index]);
      }
      // A third pass over the edges after reinsertion, again in sorted edge order.
      for (int index = 0; index < edges.Length; index++) {
        graph.HH(edges[index]);
      }
      this.pX(graph);
    }

    /// <summary>
    /// Records each node's and edge's current index into the given maps; the graph itself is not
    /// changed.
    /// </summary>
    public static void r(zaldaNia.jalsaTro.Algorithms.Graph graph, sz nodeIndices, sz edgeIndices) {
      sc nodes = graph.S();
      while (nodes.W) {
        sH node = nodes.I;
        nodeIndices.V(node, node.X);
        nodes.V();
      }
      sK edges = graph.A();
      while (edges.W) {
        Kz edge = edges.D;
        edgeIndices.V(edge, edge.l);
        edges.V();
      }
    }
  }
}
